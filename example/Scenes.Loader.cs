using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The boot scene: the Loader with its loading screen, and what lives across scenes: audio,
    /// the level camera and the icons (one for every value of each icon list's type).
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

        UI.Icons icons = Add<UI.Icons>("Icons");
        icons.unitIcons = Array.ConvertAll(Helper.GetEnumValues<UnitTypes>(), type => new UI.Icons.UnitIcon { type = type, sprite = Icon(type) });
        icons.towerIcons = Array.ConvertAll(Helper.GetEnumValues<TowerTypes>(), type => new UI.Icons.TowerIcon { type = type, sprite = Icon(type) });
        icons.skillIcons = Array.ConvertAll(Helper.GetEnumValues<SkillTypes>(), type => new UI.Icons.SkillIcon { type = type, sprite = Icon(type) });
        icons.mapTypeIcons = Array.ConvertAll(Helper.GetEnumValues<MapTypes>(), type => new UI.Icons.MapTypeIcon { type = type, sprite = Icon(type) });
        icons.currencyIcons = Array.ConvertAll(Helper.GetEnumValues<CurrencyTypes>(), type => new UI.Icons.CurrencyIcon { type = type, sprite = Icon(type) });
        icons.upgradeStatIcons = Array.ConvertAll(Helper.GetEnumValues<GameDataTypes>(), type => new UI.Icons.UpgradeStatIcon { type = type, sprite = Icon(type) });
        icons.boostIcons = Array.ConvertAll(Helper.GetEnumValues<BoostTypes>(), type => new UI.Icons.BoostIcon { type = type, sprite = Icon(type) });
    }

    /// <summary>
    /// The icon of one value of an enum: a blank placeholder sprite from Resources, as the art is
    /// missing.
    /// </summary>
    static Sprite Icon(Enum type) {
        return Sprite("Icons/" + type.GetType().Name + "/" + type);
    }

    /// <summary>
    /// The audio library prefab: a music collection for each music type and a sound collection
    /// for each general sound, skill, damage effect, default npc sound, map ambience, and each
    /// unit, tower, enemy and enemy category's attack, damage, death and (but towers) walk, each
    /// with one blank placeholder clip; a value named none holds no clip.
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
        library.unitAttackCollections = Sounds<AudioLibrary.UnitCollection, UnitTypes>("Attack");
        library.unitDamageCollections = Sounds<AudioLibrary.UnitCollection, UnitTypes>("Damage");
        library.unitDeathCollections = Sounds<AudioLibrary.UnitCollection, UnitTypes>("Death");
        library.unitWalkCollections = Sounds<AudioLibrary.UnitCollection, UnitTypes>("Walk");
        library.towerAttackCollections = Sounds<AudioLibrary.TowerCollection, TowerTypes>("Attack");
        library.towerDamageCollections = Sounds<AudioLibrary.TowerCollection, TowerTypes>("Damage");
        library.towerDeathCollections = Sounds<AudioLibrary.TowerCollection, TowerTypes>("Death");
        library.enemyAttackCollections = Sounds<AudioLibrary.EnemyCollection, EnemyTypes>("Attack");
        library.enemyDamageCollections = Sounds<AudioLibrary.EnemyCollection, EnemyTypes>("Damage");
        library.enemyDeathCollections = Sounds<AudioLibrary.EnemyCollection, EnemyTypes>("Death");
        library.enemyWalkCollections = Sounds<AudioLibrary.EnemyCollection, EnemyTypes>("Walk");
        library.enemyCategoryAttackCollections = Sounds<AudioLibrary.EnemyCategoryCollection, EnemyCategories>("Attack");
        library.enemyCategoryDamageCollections = Sounds<AudioLibrary.EnemyCategoryCollection, EnemyCategories>("Damage");
        library.enemyCategoryDeathCollections = Sounds<AudioLibrary.EnemyCategoryCollection, EnemyCategories>("Death");
        library.enemyCategoryWalkCollections = Sounds<AudioLibrary.EnemyCategoryCollection, EnemyCategories>("Walk");
        return library;
    }

    /// <summary>
    /// One collection for each value of TType; its clip is Audio/{TType}{kind}/{value}.
    /// </summary>
    static T[] Sounds<T, TType>(string kind = "") where T : AudioLibrary.SfxCollection, new() where TType : Enum {
        TType[] types = (TType[])Enum.GetValues(typeof(TType));
        T[] collections = new T[types.Length];
        for (int i = 0; i < types.Length; i++) {
            string name = types[i].ToString();
            collections[i] = new T {
                type = Convert.ToInt32(types[i]),
                soundClips = name == "none" ? new AudioLibrary.SoundClip[0]
                    : new[] { new AudioLibrary.SoundClip { audioFile = Clip("Audio/" + typeof(TType).Name + kind + "/" + name) } }
            };
        }
        return collections;
    }
}
