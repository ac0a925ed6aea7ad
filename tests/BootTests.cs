/*
 * Boots through the Loader scene on a fresh save and checks the main menu and where it leads: the
 * loaded data and texts, Play going to the tutorial or to the map, Play being ignored before
 * clicks are allowed, and the info window's two links. Scene changes take frames, so each route is
 * awaited with RunUntil under a time limit instead of being checked right after the click.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 1 and 2: the Loader scene boots the game to the main menu, whose Play leads a new player
/// to the tutorial and a player with a won level to the map.
/// </summary>
[Collection("Game")]
public class BootTests
{
    [Fact]
    public void LoaderBootsToTheMainMenuWithDataSaveAndTexts() {
        Game.Boot();

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // The spawn table must be filled and the farmer already at level 1 on a fresh save.
        Assert.Equal(81, GameData.levelSpawn.Count);
        Assert.True(DataManager.loadComplete);
        Assert.Equal(1, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.farmer));
        Assert.Equal("Play", UI.MainMenu.instance.playButtonText.text);
        Assert.True(Loader.instance.LoadingScreen.alpha <= 0f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void NewPlayersPlayStartsTheTutorial() {
        Game.Boot();

        Assert.True(Host.Click(UI.MainMenu.instance.playButton));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level", 10f));

        Assert.Equal(0, GameManager.playData.level);
        Assert.True(GameManager.playData.tutorial);
    }

    [Fact]
    public void PlayAfterAWonLevelOpensTheMap() {
        Game.Boot();
        // Level 1 is marked played and won in the save after Boot, so StartGame reads it and picks
        // the map over the tutorial.
        DataManager.saveData.levels.GetValue(1).played = true;
        DataManager.saveData.levels.GetValue(1).victory = 1;

        UI.MainMenu.instance.StartGame();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "MapMenu", 10f));
    }

    [Fact]
    public void PlayBeforeClicksAreAllowedDoesNothing() {
        // Restart is used instead of Boot so the test can act in the frames where the main menu
        // exists but clicks are still blocked.
        Game.Restart();
        Host.LoadScene("Loader");
        Assert.True(Host.RunUntil(() => UI.MainMenu.instance != null, 5f));
        Assert.False(UI.InputManager.clickAllowed);

        UI.MainMenu.instance.StartGame();
        Host.Run(1f);

        // A null playData shows the blocked call started no level.
        Assert.Null(GameManager.playData);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheInfoWindowsButtonsOpenTheSupportAndPrivacyPages() {
        Game.Boot();
        UI.InfoWindow info = UI.InfoWindow.instance;

        Assert.True(Host.Click(UI.MainMenu.instance.infoButton));
        Assert.Equal(1f, info.window.alpha);
        Assert.True(Host.Click(info.supportButton));
        Assert.True(Host.Click(info.privacyButton));

        // Both pages must open in this order, support and then privacy, with no other URL.
        Assert.Equal(new[] { Settings.urlSupport, Settings.urlPrivacy }, Application.openedURLs);
    }
}
