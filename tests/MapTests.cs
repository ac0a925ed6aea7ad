/*
 * Tests for the world map play it the way a player would. Won writes won levels straight into the
 * save, OpenMap loads the map, and Level reads the map's button table. Taps go through Host.Click,
 * whose result tells whether the control took the tap. Each test boots the game first. A tap that
 * should start a level is checked by AssertLevelScene, which waits for the Level scene and
 * compares the level kept in the play data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 3: the world map builds the level buttons of the unlocked worlds from the save, and a tap
/// plays the level or opens the boss, challenge or full-version window; Back leads to the main menu.
/// </summary>
[Collection("Game")]
public class MapTests
{
    /// <summary>
    /// Levels 1 to last won once with that many stars, as the level's result saves them.
    /// </summary>
    internal static void Won(int last, int stars = 3) {
        // Levels are numbered from 1, so a last of 0 changes nothing and a last of 12 marks levels
        // 1 to 12.
        for (int lv = 1; lv <= last; lv++) {
            SaveData.Level level = DataManager.saveData.levels.GetValue(lv);
            level.played = true;
            level.victory = 1;
            level.stars = stars;
        }
    }

    /// <summary>
    /// Loads the map as the game does and runs until its Start has allowed clicks and faded in.
    /// </summary>
    internal static void OpenMap() {
        Loader.LoadScene(GameScenes.mapMenu);
        // LoadScene only starts the load; this waits until the map scene is active.
        Game.RunUntilScene(GameScenes.mapMenu);
        Host.Run(1f);
    }

    internal static UI.MapLevelButton Level(int lv) {
        // The table holds only the buttons the map built; after twelve wins that is levels 1 to
        // 20, as the first test checks.
        return UI.Map.instance.levelButtonsDict[lv];
    }

    static void AssertLevelScene(int lv) {
        // The switch must happen within five seconds; then the level must be the tapped one, with
        // no error logged on the way.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Level", 5f));
        Assert.Equal(lv, GameManager.playData.level);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheMapHasButtonsUpToTheUnlockedWorldWithFlagsStarsAndMarks() {
        Game.Boot();
        Won(12, stars: 2);
        OpenMap();

        Assert.Equal(Enumerable.Range(1, 20), UI.Map.instance.levelButtonsDict.Keys.OrderBy(k => k));
        Assert.True(Level(12).checkMarkIcon.enabled);
        // Two stars light the first two of the three star icons.
        Assert.Equal(new[] { true, true, false }, Level(12).starIcons.Select(s => s.enabled));
        // Level 13, the first one not won, is the open one: it has the flag, takes taps and glows,
        // while level 14 after it is locked.
        Assert.True(Level(13).flag.enabled && Level(13).button.interactable);
        Assert.Equal(1f, Level(13).glowCircle.alpha);
        Assert.True(Level(14).flagLocked.enabled && !Level(14).button.interactable);
        Assert.True(Level(15).midLevelIcon.enabled);
        Assert.True(Level(20).endLevelIcon.enabled);

        Assert.True(Host.Click(UI.MapMenu.instance.backButton));
        Game.RunUntilScene(GameScenes.mainMenu);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheCountersShowDiamondsStarsAndBoostsAndFollowChanges() {
        Game.Boot();
        Won(4, stars: 2);
        OpenMap();
        UI.MapMenu menu = Host.Find<UI.MapMenu>();
        // Four levels at two stars each give 8.
        Assert.Equal("8", menu.starsAmount.text);
        Assert.Equal(DataManager.GetCollectableAmount(CollectableTypes.diamond).ToString(), menu.diamondAmount.text);
        Assert.Equal("0/" + Settings.maxBoostAmount, menu.boostAmount.text);

        DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.collected, 10);
        DataManager.SetCollectableAmount(CollectableTypes.boost, AmountTypes.bought, 2);

        // The counters follow the changes without the map being reopened.
        Assert.Equal(DataManager.GetCollectableAmount(CollectableTypes.diamond).ToString(), menu.diamondAmount.text);
        Assert.Equal("2/" + Settings.maxBoostAmount, menu.boostAmount.text);
    }

    [Fact]
    public void TappingASpecialLevelNotWonOpensTheChallengeWhoseAcceptPlaysIt() {
        Game.Boot();
        Won(4);
        OpenMap();

        Assert.True(Host.Click(Level(5).button));
        Assert.Equal(1f, UI.ChallengeWindow.instance.window.alpha);
        Assert.Equal(TextManager.GetText(Settings.specialLevels[5] + "Desc"), UI.ChallengeWindow.instance.info.text);
        // The window opens over the map; only Accept starts the level.
        Assert.Equal("MapMenu", SceneManager.GetActiveScene().name);

        Assert.True(Host.Click(UI.ChallengeWindow.instance.acceptButton));
        AssertLevelScene(5);
    }

    [Fact]
    public void TappingAWonLevelPlaysIt() {
        Game.Boot();
        Won(12);
        OpenMap();

        Assert.True(Host.Click(Level(12).button));
        AssertLevelScene(12);
    }

    [Fact]
    public void TappingALevelFromTheLockWithoutTheFullVersionOpensTheFullVersionWindow() {
        Game.Boot();
        Won(30);
        OpenMap();

        // With 30 won, level 31 lies past the lock and the save has no full version, so the window
        // opens instead of a level and the play data stays null.
        Assert.True(Host.Click(Level(31).button));
        Host.Run(1f);

        Assert.Equal(1f, UI.FullVersionWindow.instance.window.alpha);
        Assert.Equal("MapMenu", SceneManager.GetActiveScene().name);
        Assert.Null(GameManager.playData);
    }

    [Fact]
    public void TappingAnUnplayedBossLevelOpensTheBossWindowWhichPlaysItWithEnoughStars() {
        Game.Boot();
        Won(19, stars: 1);
        OpenMap();

        Assert.True(Host.Click(Level(20).button));
        Assert.Equal(1f, UI.BossWindow.instance.window.alpha);
        // Nineteen levels at one star give 19 stars, too few for the unlock button to take the
        // tap; winning them again at three stars gives 57, which is enough.
        Assert.False(Host.Click(UI.BossWindow.instance.unlockButton));

        UI.BossWindow.instance.CloseWindow();
        Won(19);
        Assert.True(Host.Click(Level(20).button));
        Assert.True(Host.Click(UI.BossWindow.instance.unlockButton));
        AssertLevelScene(20);
    }

    [Fact]
    public void TappingALevelWhileClicksAreBlockedDoesNothing() {
        Game.Boot();
        Won(12);
        OpenMap();
        // Clicks are blocked after the map has opened; the buttons still take the taps, but
        // neither the won level 12 nor the open level 13 starts.
        UI.InputManager.clickAllowed = false;

        Assert.True(Host.Click(Level(12).button));
        Assert.True(Host.Click(Level(13).button));
        Host.Run(1f);

        Assert.Equal("MapMenu", SceneManager.GetActiveScene().name);
        Assert.Null(GameManager.playData);
    }

    [Fact]
    public void AFirstBossVictoryShowsTheBossSlainWindow() {
        Game.Boot();
        Won(10);
        // A boss victory at level 10 is put in the play data before the map loads; the map shows
        // the slain window, whose text names world 2.
        GameManager.playData = new PlayData(10) { levelResult = LevelResults.victory, bossLevel = true };
        OpenMap();

        Assert.Equal(1f, UI.BossSlainWindow.instance.window.alpha);
        Assert.Contains("2", UI.BossSlainWindow.instance.worldUnlockedText.text);
        Assert.Empty(Host.errors);
    }
}
