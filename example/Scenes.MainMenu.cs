using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The main menu: Play and info buttons, the settings and info windows.
    /// </summary>
    static void BuildMainMenu() {
        Canvas canvas = Canvas("Canvas");

        UI.MainMenu menu = Add<UI.MainMenu>("MainMenu", canvas.transform);
        menu.canvas = canvas;
        menu.canvasScaler = canvas.GetComponent<CanvasScaler>();
        menu.canvasMenu = menu.transform;
        (menu.playButton, menu.playButtonText) = LabelledButton("PlayButton", menu.transform);
        menu.infoButton = Button("InfoButton", menu.transform);

        UI.Main main = Add<UI.Main>("Main", canvas.transform);
        main.canvas = canvas;
        main.canvasScaler = menu.canvasScaler;
        main.settingsButton = Button("SettingsButton", main.transform);

        SettingsWindow(canvas.transform);

        UI.InfoWindow info = Window<UI.InfoWindow>("InfoWindow", canvas.transform);
        (info.supportButton, info.supportButtonText) = LabelledButton("SupportButton", info.transform);
        (info.privacyButton, info.privacyButtonText) = LabelledButton("PrivacyButton", info.transform);
    }

    /// <summary>
    /// The settings window of the menus (language toggle, save and cancel) or the pause window of
    /// a level (continue, retry and home), each with music and sound toggles: only the controls
    /// whose labels SettingsWindow.SetText fills in that scene.
    /// </summary>
    static UI.SettingsWindow SettingsWindow(Transform parent, bool pause = false) {
        UI.SettingsWindow settings = Window<UI.SettingsWindow>("SettingsWindow", parent);
        Transform t = settings.transform;
        (settings.musicToggle, settings.musicOn, settings.musicOff, settings.musicText, settings.musicOnText, settings.musicOffText) = OnOffToggle("Music", t);
        (settings.sfxToggle, settings.sfxOn, settings.sfxOff, settings.sfxText, settings.sfxOnText, settings.sfxOffText) = OnOffToggle("Sfx", t);
        if (pause) {
            (settings.retryButton, settings.retryText) = LabelledButton("RetryButton", t);
            (settings.homeButton, settings.homeText) = LabelledButton("HomeButton", t);
            (settings.continueButton, settings.continueText) = LabelledButton("ContinueButton", t);
            return settings;
        }
        settings.langToggle = Add<Toggle>("LangToggle", t);
        settings.langText = Label("LangText", t);
        settings.langEnText = Label("English", settings.langToggle.transform);
        settings.langDeText = Label("German", settings.langToggle.transform);
        (settings.cancelButton, settings.cancelText) = LabelledButton("CancelButton", t);
        (settings.saveButton, settings.saveText) = LabelledButton("SaveButton", t);
        return settings;
    }

    /// <summary>
    /// An on/off toggle of the settings window: the toggle with its on and off marks, its label,
    /// and the marks' labels.
    /// </summary>
    static (Toggle, Transform, Transform, Text, Text, Text) OnOffToggle(string name, Transform parent) {
        Toggle toggle = Add<Toggle>(name + "Toggle", parent);
        Transform on = Object(name + "On", toggle.transform).transform;
        Transform off = Object(name + "Off", toggle.transform).transform;
        return (toggle, on, off, Label(name + "Text", parent), Label("Text", on), Label("Text", off));
    }
}
