using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 10 in the main menu and job 12: the settings window's toggles act at once and are saved;
/// the language switch refreshes the menu's texts.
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
        Game.Restart(keepSave: true);
        DataManager.Load();
        Assert.False(DataManager.saveData.gameSettings.music);
        Assert.True(DataManager.saveData.gameSettings.sfx);
    }

    [Fact]
    public void GermanChangesThePlayLabel() {
        UI.SettingsWindow settings = OpenSettings();

        Assert.True(Host.Click(settings.langToggle));

        Assert.Equal(SystemLanguage.German, TextManager.language);
        Assert.Equal(TextManager.GetText(TextTypes.play), UI.MainMenu.instance.playButtonText.text);
        Assert.Equal("Spielen", UI.MainMenu.instance.playButtonText.text);
        Assert.Empty(Host.errors);
    }
}
