using System;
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
    /// The audio library prefab: a music collection for each music type and a sound collection
    /// for each general sound, skill, damage effect, default npc sound and map ambience, each with
    /// one blank placeholder clip; a value named none holds no clip.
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
        library.generalCollections = Sounds<AudioLibrary.GeneralCollection, AudioTypes>();
        library.skillCollections = Sounds<AudioLibrary.SkillCollection, SkillTypes>();
        library.damageEffectCollections = Sounds<AudioLibrary.EffectCollection, EffectTypes>();
        library.npcDefaultCollections = Sounds<AudioLibrary.NpcDefaultCollection, NpcDefaultAudioTypes>();
        library.ambientCollections = Sounds<AudioLibrary.AmbientCollection, MapTypes>();
        return library;
    }

    static T[] Sounds<T, TType>() where T : AudioLibrary.SfxCollection, new() where TType : Enum {
        TType[] types = (TType[])Enum.GetValues(typeof(TType));
        T[] collections = new T[types.Length];
        for (int i = 0; i < types.Length; i++) {
            string name = types[i].ToString();
            collections[i] = new T {
                type = Convert.ToInt32(types[i]),
                soundClips = name == "none" ? new AudioLibrary.SoundClip[0]
                    : new[] { new AudioLibrary.SoundClip { audioFile = Clip("Audio/" + typeof(TType).Name + "/" + name) } }
            };
        }
        return collections;
    }
}
