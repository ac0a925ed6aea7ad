using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the game: what each scene file would hold. Register() tells the engine
/// stand-in, per scene name that the Loader uses, which of the game's components the scene holds
/// and the UI objects they use, as little as the code needs. The example and the tests both use it.
/// </summary>
public static partial class Scenes
{
    public static void Register() {
        Host.RegisterScene("Loader", BuildLoader);
        Host.RegisterScene("MainMenu", BuildMainMenu);
        Host.RegisterScene("MapMenu", BuildMapMenu);
        Host.RegisterScene("Level", BuildLevel);
    }

    /// <summary>
    /// A new scene object, under parent if one is given.
    /// </summary>
    static GameObject Object(string name, Transform parent = null) {
        GameObject go = new GameObject(name);
        if (parent != null) {
            go.transform.SetParent(parent);
        }
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component {
        return Object(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// A prefab asset (not in the scene) with one component, under parent if one is given.
    /// </summary>
    static T Prefab<T>(string name, Transform parent = null) where T : Component {
        return Host.CreatePrefab(name, parent).AddComponent<T>();
    }

    static Text Label(string name, Transform parent) {
        return Add<Text>(name, parent);
    }

    static Button Button(string name, Transform parent) {
        return Add<Button>(name, parent);
    }

    /// <summary>
    /// A button with its label as the child "Text".
    /// </summary>
    static (Button, Text) LabelledButton(string name, Transform parent) {
        Button button = Button(name, parent);
        return (button, Label("Text", button.transform));
    }

    static Image Image(string name, Transform parent) {
        return Add<Image>(name, parent);
    }

    static CanvasGroup Group(string name, Transform parent, float alpha = 1f) {
        CanvasGroup group = Add<CanvasGroup>(name, parent);
        group.alpha = alpha;
        return group;
    }

    /// <summary>
    /// Window fields every window has: a closed canvas group (hidden and taking no clicks until
    /// the window opens), a title and a close button.
    /// </summary>
    static T Window<T>(string name, Transform parent) where T : UI.Window {
        T window = Add<T>(name, parent);
        window.window = window.gameObject.AddComponent<CanvasGroup>();
        window.window.alpha = 0f;
        window.window.blocksRaycasts = false;
        window.title = Label("Title", window.transform);
        window.closeButton = Button("Close", window.transform);
        return window;
    }

    static UI.Popup Popup(string name, Transform parent) {
        UI.Popup popup = Window<UI.Popup>(name, parent);
        popup.message = Label("Message", popup.transform);
        return popup;
    }

    /// <summary>
    /// The canvas every menu scene has, with its scaler, the event system and the UI camera.
    /// </summary>
    static Canvas Canvas(string name) {
        Canvas canvas = Add<Canvas>(name);
        CanvasScaler scaler = canvas.gameObject.AddComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1920, 1080);
        Add<UnityEngine.EventSystems.EventSystem>("EventSystem");
        Camera camera = Add<Camera>("UICamera");
        camera.orthographic = true;
        camera.gameObject.AddComponent<UI.UICamera>();
        Add<UI.InputManager>("InputManager");
        return canvas;
    }

    static AudioClip Clip(string path) {
        return (AudioClip)Resources.Load(path, typeof(AudioClip));
    }

    static Sprite Sprite(string path) {
        return (Sprite)Resources.Load(path, typeof(Sprite));
    }
}
