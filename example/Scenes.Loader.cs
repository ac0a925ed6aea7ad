using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The boot scene: the Loader with its loading screen, and what lives across scenes: audio,
    /// the level camera and the icons.
    /// </summary>
    static void BuildLoader() {
        Loader loader = Add<Loader>("Loader");
        loader.LoadingScreen = Group("LoadingScreen", loader.transform);
        loader.loadtext = Label("LoadText", loader.LoadingScreen.transform);
        loader.loadtext.enabled = false;

        AudioManager audio = Add<AudioManager>("AudioManager");
        audio.audioLibraryPrefab = AudioLibrary();
        audio.musicSourcePrefab = Prefab<AudioSource>("MusicSource");
        audio.musicSourcePrefab.loop = true;
        audio.sfxSourcePrefab = Prefab<AudioSource>("SfxSource");

        Camera camera = Add<Camera>("MainCamera");
        camera.gameObject.AddComponent<MainCamera>();
        Add<AudioListener>("AudioListener", camera.transform);

        Add<UI.Icons>("Icons");
    }

    /// <summary>
    /// The audio library prefab: one music collection a music type, one general collection a
    /// named sound; the clips are blank placeholders.
    /// </summary>
    static AudioLibrary AudioLibrary() {
        AudioLibrary library = Prefab<AudioLibrary>("AudioLibrary");
        MusicTypes[] music = Helper.GetEnumValues<MusicTypes>();
        library.musicCollection = new AudioLibrary.MusicCollection[music.Length];
        for (int i = 0; i < music.Length; i++) {
            library.musicCollection[i] = new AudioLibrary.MusicCollection {
                musicType = music[i],
                audioFile = Clip("Audio/Music/" + music[i])
            };
        }
        AudioTypes[] sounds = Helper.GetEnumValues<AudioTypes>();
        library.generalCollections = new AudioLibrary.GeneralCollection[sounds.Length];
        for (int i = 0; i < sounds.Length; i++) {
            library.generalCollections[i] = new AudioLibrary.GeneralCollection {
                audioType = sounds[i],
                soundClips = new[] { new AudioLibrary.SoundClip { audioFile = Clip("Audio/General/" + sounds[i]) } }
            };
        }
        return library;
    }
}
