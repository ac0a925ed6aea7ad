using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game for a test as a fresh process would: the engine stand-in emptied, the game's
/// static state back to its start values, the example's scenes registered and the PlayerPrefs in
/// a folder of the test's own.
/// </summary>
public static class Game
{
    static readonly Assembly game = typeof(Loader).Assembly;

    /// <summary>
    /// A new process on the saved data of the current PlayerPrefs folder, or on a new empty folder.
    /// </summary>
    public static void Restart(bool keepSave = false) {
        Host.Reset();
        Host.echoLog = false;
        foreach (Type type in game.GetTypes()) {
            if (type.IsGenericTypeDefinition || type.Name.Contains('<')) {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                if (!field.IsInitOnly && !field.IsLiteral) {
                    field.SetValue(null, null);
                }
            }
            if (type.TypeInitializer != null) {
                RunTypeInitializer(type);
            }
        }
        PlayerPrefs.folder = keepSave ? PlayerPrefs.folder : Directory.CreateTempSubdirectory("prefs").FullName;
        Scenes.Register();
    }

    /// <summary>
    /// Runs the static field initializers again: the runtime runs a type initializer only once,
    /// so it is called from a method of its own.
    /// </summary>
    static void RunTypeInitializer(Type type) {
        DynamicMethod method = new DynamicMethod("Init" + type.Name, null, Type.EmptyTypes, type.Module, true);
        ILGenerator il = method.GetILGenerator();
        il.Emit(OpCodes.Call, type.TypeInitializer);
        il.Emit(OpCodes.Ret);
        method.Invoke(null, null);
    }

    /// <summary>
    /// Loads the Loader scene and runs frames until the main menu accepts clicks.
    /// </summary>
    public static void Boot(bool keepSave = false) {
        Restart(keepSave);
        Host.LoadScene("Loader");
        Assert.True(Host.RunUntil(() => UI.InputManager.clickAllowed && Loader.gameScene == GameScenes.mainMenu, 30f));
    }

    /// <summary>
    /// Runs frames until the named scene is active and its script has allowed clicks.
    /// </summary>
    public static void RunUntilScene(GameScenes scene, float seconds = 30f) {
        Assert.True(Host.RunUntil(() => Loader.gameScene == scene && UI.InputManager.clickAllowed, seconds));
    }
}
