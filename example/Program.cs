using System;
using UnityEngine;

/// <summary>
/// The start: does Unity's part and no more. It registers the scenes, loads the Loader scene and
/// runs frames until the main menu accepts clicks, then prints one line on the game's state.
/// </summary>
public static class Program
{
    public static int Main() {
        Scenes.Register();
        Host.LoadScene("Loader");

        bool reached = Host.RunUntil(() => UI.InputManager.clickAllowed && Loader.gameScene == GameScenes.mainMenu, 30f);

        Console.WriteLine("Scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name
            + ", language: " + TextManager.language
            + ", levels with spawn data: " + GameData.levelSpawn.Count
            + ", units with data: " + GameData.units.Count);
        if (!reached) {
            Console.WriteLine("The main menu was not reached within 30 s of game time.");
            return 1;
        }
        return Host.errors.Count == 0 ? 0 : 2;
    }
}
