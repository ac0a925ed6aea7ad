/*
 * Tests for the settings window, opened from the main menu by OpenSettings or in a running level 1
 * by PauseLevel1. Each test taps a control and checks its effect at once; the music test also
 * restarts with the save kept and loads it again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 10 and 12: the settings window's toggles act at once and are saved; the language switch
/// refreshes the menu's texts; in a level the window pauses, and continue or retry go on.
/// </summary>
[Collection("Game")]
public class SettingsTests
{
    static UI.SettingsWindow OpenSettings() {
        Game.Boot();
        Assert.True(Host.Click(UI.Main.instance.settingsButton));
        Host.Step();
        return UI.SettingsWindow.instance;
    }

    [Fact]
    public void MusicOffMutesTheMusicAndIsSaved() {
        UI.SettingsWindow settings = OpenSettings();

        Assert.True(Host.Click(settings.musicToggle));
        Assert.True(Host.Click(settings.saveButton));

        AudioSource menuMusic = AudioTests.Music("menu");
        Assert.True(menuMusic.mute);
        Assert.Equal(0f, settings.window.alpha);
        // The restart keeps the save, and Load reads it back, so the checked values are the ones
        // saved.
        Game.Restart(keepSave: true);
        DataManager.Load();
        Assert.False(DataManager.saveData.gameSettings.music);
        // Only music was toggled; sfx stays on.
        Assert.True(DataManager.saveData.gameSettings.sfx);
    }

    [Fact]
    public void GermanChangesThePlayLabel() {
        UI.SettingsWindow settings = OpenSettings();

        // One tap switches the language to German, and the menu's play label is redrawn in it.
        Assert.True(Host.Click(settings.langToggle));

        Assert.Equal(SystemLanguage.German, TextManager.language);
        Assert.Equal(TextManager.GetText(TextTypes.play), UI.MainMenu.instance.playButtonText.text);
        Assert.Equal("Spielen", UI.MainMenu.instance.playButtonText.text);
        Assert.Empty(Host.errors);
    }

    /// <summary>
    /// Level 1 running, paused through the level's settings button.
    /// </summary>
    static UI.SettingsWindow PauseLevel1() {
        Play.Level1();
        Assert.True(Host.Click(UI.Main.instance.settingsButton));
        Host.Run(0.2f);
        return UI.SettingsWindow.instance;
    }

    [Fact]
    public void PauseThenRetryReplaysTheSameLevel() {
        UI.SettingsWindow pause = PauseLevel1();
        // Pausing sets the time scale to 0; retry sets it back to 1 before the level reloads
        // through the Loader scene.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(TextManager.GetText(TextTypes.pauseRetry), pause.retryText.text);

        Assert.True(Host.Click(pause.retryButton));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Loader", 5f));
        Play.UntilRunning();
        Assert.Equal(1, GameManager.playData.level);
        // The replay is the same level 1, as a normal level.
        Assert.Equal(LevelTypes.normal, GameManager.playData.levelType);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PauseThenContinueGoesOn() {
        UI.SettingsWindow pause = PauseLevel1();

        Assert.True(Host.Click(pause.continueButton));

        // Continue restores time, hides the window and leaves the game running.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, pause.window.alpha);
        Assert.Equal(GameStates.running, GameManager.gameState);
    }
}
