/*
 * Plays all game audio from one persistent manager: music tracks, a pool of one-shot sound-effect
 * sources, and audio sources that other objects register from outside. Init must run once after
 * Awake. It builds the audio library, gives each music collection its own source, fills the effect
 * pool and then applies the saved mute settings. Static entry points find a sound collection by
 * type, kind and object kind, falling back through per-type, category and default collections.
 * They then play it on a free pooled source, or on a source the caller passes in. Clip choice
 * rotates through a collection's clips, and fast repeats of the same clip are spaced at least 0.1
 * s apart. Music changes cross-fade over about one second, and level music also runs a loop of
 * random ambient sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to wake. Every static entry point that needs it returns early
    /// while it is null.
    /// </summary>
    internal static AudioManager instance;

    [Header("Audio Sources")]
    public AudioLibrary audioLibraryPrefab;
    /// <summary>
    /// Static, so the one library instantiated under the persistent manager is shared by the static
    /// lookups. Everything that reads it returns nothing or does nothing while it is null.
    /// </summary>
    private static AudioLibrary audioLibrary;
    public AudioSource musicSourcePrefab;               // Will add all Music Source from Library as children under this Object
    public AudioSource sfxSourcePrefab;                 // Will add 15 as children under this Object
    /// <summary>
    /// Pool of one-shot sources filled by SetupAudioSources. GetAvailableAudioSource hands them out
    /// in list order.
    /// </summary>
    private List<AudioSource> sfxSources = new List<AudioSource>();
    [Tooltip("Should be empty!")]
    public List<AudioSource> externalAudioSources = new List<AudioSource>();
    /// <summary>
    /// Handle of the running ambient loop, kept so StartMusic can replace it and StopMusic can stop
    /// it.
    /// </summary>
    private Coroutine ambienteSounds;
    /// <summary>
    /// Set at the end of Init even when instance is null, so any later Init call returns at once.
    /// </summary>
    public static bool init { get; private set; }

    /// <summary>
    /// The first instance is kept and survives scene loads. A duplicate clears the kept instance's
    /// external source list, not its own, before destroying itself. So the surviving manager drops
    /// all registered sources each time a duplicate wakes.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
        }
        else
        {
            instance.externalAudioSources.Clear();
            Destroy(gameObject);
        }
    }

    public static void Init()
    {
        if (AudioManager.init)
        {
            return;
        }

        if (instance != null)
        {
            // The library must exist first, because SetupAudioSources walks its music collections
            // to create sources.
            instance.CreateAudioLibrary();
            instance.SetupAudioSources();
        }

        // Passing false applies the saved music and sfx settings to the sources just created,
        // rather than simply unmuting them.
        AudioManager.MuteAllSound(false);

        if (Loader.gameScene == GameScenes.mainMenu)
        {
            AudioManager.StartMusic(MusicTypes.menu);
        }

        AudioManager.init = true;
    }

    #region Setup

    /// <summary>
    /// The library is instantiated as a child of the persistent manager, so it lives as long as the
    /// manager does.
    /// </summary>
    private void CreateAudioLibrary()
    {
        if (audioLibrary != null)
        {
            return;
        }

        if (audioLibraryPrefab != null)
        {
            if (audioLibrary == null)
            {
                audioLibrary = Instantiate(audioLibraryPrefab, transform);
            }
        }
        else
        {
            Helper.LogWarning("Missing 'AudioLibraryPrefab' reference on AudioManager");
        }
    }

    /// <summary>
    /// Collections that already have a source are skipped, and the pool is filled only while it is
    /// empty. Calling this again therefore creates nothing new. A missing library skips music setup
    /// but the effect pool is still built.
    /// </summary>
    private void SetupAudioSources()
    {
        if (audioLibrary != null)
        {
            if (musicSourcePrefab != null)
            {
                foreach (AudioLibrary.MusicCollection collection in audioLibrary.musicCollection)
                {
                    if (collection.audioSource == null)
                    {
                        // Each music collection gets its own source, so tracks can fade in and out
                        // at the same time.
                        collection.audioSource = Instantiate(musicSourcePrefab, transform);
                        if (collection.audioSource != null && collection.audioFile != null)
                        {
                            collection.audioSource.clip = collection.audioFile;
                        }
                    }
                }
            }
            else
            {
                Helper.LogWarning("Missing 'MusicSourcePrefab' reference on AudioManager");
            }
        }

        if (sfxSources.Count == 0)
        {
            if (sfxSourcePrefab != null)
            {
                // The pool size is fixed at 15. When every source is busy, a play request is
                // dropped unless the collection sets force.
                for (int i = 0; i < 15; i++)
                {
                    AudioSource source = Instantiate(sfxSourcePrefab, transform);
                    if (source != null)
                    {
                        sfxSources.Add(source);
                    }
                }
            }
            else
            {
                Helper.LogWarning("Missing 'SfxSourcePrefab' reference on AudioManager");
            }
        }
    }

    #endregion

    #region External Audio Sources

    /// <summary>
    /// Returns true only when the object-kind lookup finds a walk collection. That means
    /// unitWalkCollections for player or unit, or the enemy per-type or category walk collections.
    /// Towers have no walk branch and the general fallback never returns walk, so towers get false.
    /// </summary>
    public static bool NeedExternalAudioSource(ObjectKinds objectKind, int objectType)
    {
        if (GetCollection(objectType, AudioKinds.walk, objectKind) != null)
        {
            return true;
        }

        return false;
    }

    public static void AddExternalAudioSource(AudioSource source)
    {
        if (instance == null)
        {
            return;
        }

        // Null and already-listed sources are ignored, so registering the same source twice is
        // harmless.
        if (source != null && !instance.externalAudioSources.Contains(source))
        {
            instance.externalAudioSources.Add(source);
        }
    }

    #endregion

    #region Start & Stop & Mute

    /// <summary>
    /// state means "music on", so it is inverted into a mute flag. MusicToggle(false) mutes every
    /// music source.
    /// </summary>
    public static void MusicToggle(bool state)
    {
        if (instance == null)
        {
            return;
        }

        instance.MuteMusic(!state);
    }

    /// <summary>
    /// The sfx switch covers both the pool and the external sources, matching how MuteAllSound
    /// restores them.
    /// </summary>
    public static void SfxToggle(bool state)
    {
        if (instance == null)
        {
            return;
        }

        instance.MuteSfx(!state);
        instance.MuteAllExternalSources(!state);
    }

    /// <summary>
    /// true mutes everything regardless of settings. false restores each group from the saved
    /// settings instead of unmuting all. If no settings are loaded, false leaves every mute flag as
    /// it was.
    /// </summary>
    public static void MuteAllSound(bool state)
    {
        if (instance == null)
        {
            return;
        }

        if (state)
        {
            instance.MuteMusic(state);
            instance.MuteAllExternalSources(state);
            instance.MuteSfx(state);
        }
        else
        {
            if (DataManager.saveData != null && DataManager.saveData.gameSettings != null)
            {
                instance.MuteMusic(!DataManager.saveData.gameSettings.music);
                instance.MuteAllExternalSources(!DataManager.saveData.gameSettings.sfx);
                instance.MuteSfx(!DataManager.saveData.gameSettings.sfx);
            }
        }
    }

    /// <summary>
    /// Stops effects only. Music sources are untouched, but external sources are stopped too.
    /// </summary>
    public static void StopAllSfx()
    {
        if (instance == null)
        {
            return;
        }

        foreach (AudioSource source in instance.sfxSources)
        {
            if (source != null)
            {
                source.Stop();
            }
        }

        AudioManager.StopAllExternalSources();
    }

    public static void StopAllExternalSources()
    {
        if (instance == null)
        {
            return;
        }

        foreach (AudioSource source in instance.externalAudioSources)
        {
            AudioManager.StopExternalSource(source);
        }
    }

    public static void StopExternalSource(AudioSource source)
    {
        if (source != null)
        {
            source.Stop();
        }
    }

    public void MuteMusic(bool state)
    {
        if (audioLibrary == null)
        {
            return;
        }

        foreach (AudioLibrary.MusicCollection collection in audioLibrary.musicCollection)
        {
            if (collection.audioSource != null)
            {
                collection.audioSource.mute = state;
            }
        }
    }

    public void MuteSfx(bool state)
    {
        foreach (AudioSource source in sfxSources)
        {
            if (source != null)
            {
                source.mute = state;
            }
        }
    }

    public static void MuteExternalSource(bool state, AudioSource source)
    {
        if (source != null)
        {
            source.mute = state;
        }
    }

    public void MuteAllExternalSources(bool state)
    {
        foreach (AudioSource source in externalAudioSources)
        {
            AudioManager.MuteExternalSource(state, source);
        }
    }

    /// <summary>
    /// Nothing happens if the track is already playing, so repeated calls for the current track do
    /// not restart it. The level branch below still runs in that case.
    /// </summary>
    public static void StartMusic(MusicTypes type, bool fade = true, bool forcePlay = false)
    {
        if (instance == null)
        {
            return;
        }

        AudioLibrary.MusicCollection music = instance.GetMusicData(type);
        if (music != null)
        {
            if (music.audioSource != null && !music.audioSource.isPlaying)
            {
                // Other tracks fade out while this one fades in, which gives a roughly one-second
                // cross-fade. The requested track is not playing, so StopMusic skips it. This call
                // also stops external sources and the ambient loop.
                StopAllMusic(fade);

                // forcePlay unmutes this track only when the saved settings have music or sfx
                // enabled. It does nothing when no settings are loaded.
                if (music.audioSource.mute && forcePlay)
                {
                    if (DataManager.saveData != null && DataManager.saveData.gameSettings != null)
                    {
                        if (DataManager.saveData.gameSettings.music || DataManager.saveData.gameSettings.sfx)
                        {
                            music.audioSource.mute = false;
                        }
                    }
                }

                // The track starts at once only when fadeIn is never, or codeDefault with fade
                // false. Any other fadeIn value fades in even when fade is false.
                if (music.fadeIn == AudioLibrary.MusicCollection.FadeOptions.never || (music.fadeIn == AudioLibrary.MusicCollection.FadeOptions.codeDefault && !fade))
                {
                    // AdjustVolume is an offset from full volume. For example -0.25 gives 0.75.
                    music.audioSource.volume = 1 + music.AdjustVolume;
                    music.audioSource.Play();
                }
                else
                {
                    instance.StartCoroutine(instance.MusicFadeIn(music));
                }
            }

            // This runs even when the music was already playing; a running ambient loop is stopped
            // first, so only one loop plays and StopMusic can stop it.
            if (music.musicType == MusicTypes.level)
            {
                if (instance.ambienteSounds != null)
                {
                    instance.StopCoroutine(instance.ambienteSounds);
                }
                instance.ambienteSounds = instance.StartCoroutine(instance.PlayAmbienteSounds());
            }
        }
    }

    /// <summary>
    /// Ends at once when there is no play data. Otherwise it keeps playing the current map's
    /// ambient collection until the scene is no longer the level or the game state is finished.
    /// </summary>
    private IEnumerator PlayAmbienteSounds()
    {
        if (GameManager.playData != null)
        {
            int map = (int)GameManager.playData.mapType;
            int randomMinTime = Settings.ambientSoundMinMaxSec[0];
            int randomMaxTime = Settings.ambientSoundMinMaxSec[1];
            System.Random random = new System.Random();

            while (Loader.gameScene == GameScenes.level && GameManager.gameState != GameStates.finished)
            {
                // System.Random.Next excludes its upper bound, so settings of 5 and 12 wait 5 to
                // 11 whole seconds. It throws if the minimum exceeds the maximum.
                yield return new WaitForSeconds(random.Next(randomMinTime, randomMaxTime));
                // The map type number doubles as the ambient collection type. The sound plays at
                // the camera's audio position.
                AudioManager.PlayCollection(map, AudioKinds.ambient);
            }
        }
    }

    /// <summary>
    /// Volume rises from 0 to full volume over fadeTime, 1s. The final assignment removes any
    /// overshoot from the last step.
    /// </summary>
    private IEnumerator MusicFadeIn(AudioLibrary.MusicCollection musicData)
    {
        musicData.audioSource.volume = 0;
        float startVolume = 0f;
        float adjustedVolume = startVolume;
        float targetVolume = 1 + musicData.AdjustVolume;
        float fadeTime = 1f;

        musicData.audioSource.Play();

        while (adjustedVolume < targetVolume)
        {
            // Each step is proportional to the target, so the fade lasts about fadeTime at any
            // volume. For example, with target 0.8 and deltaTime 0.02, each step is 0.016, which
            // takes about 50 frames. A target of 0 or less skips the loop.
            adjustedVolume += targetVolume * Time.deltaTime / fadeTime;
            musicData.audioSource.volume = adjustedVolume;
            yield return null;
        }

        musicData.audioSource.volume = targetVolume;
    }

    /// <summary>
    /// Does nothing until the library exists. Every music collection goes through StopMusic, so
    /// each track's fade option is honored.
    /// </summary>
    public static void StopAllMusic(bool fade = true)
    {
        if (audioLibrary == null)
        {
            return;
        }

        foreach (AudioLibrary.MusicCollection collection in audioLibrary.musicCollection)
        {
            AudioManager.StopMusic(collection.musicType, fade);
        }

        AudioManager.StopAllExternalSources();
    }

    public static void StopMusic(MusicTypes type, bool fade = true)
    {
        if (instance == null)
        {
            return;
        }

        AudioLibrary.MusicCollection music = instance.GetMusicData(type);
        if (music != null)
        {
            if (music.audioSource != null && music.audioSource.isPlaying)
            {
                // A muted track is stopped at once because a fade would be silent. It also stops
                // at once when fadeOut is never, or codeDefault with fade false.
                if (music.audioSource.mute || music.fadeOut == AudioLibrary.MusicCollection.FadeOptions.never || (music.fadeOut == AudioLibrary.MusicCollection.FadeOptions.codeDefault && !fade))
                {
                    music.audioSource.Stop();
                }
                else
                {
                    instance.StartCoroutine(instance.MusicFadeOut(music));
                }
            }

            // This runs even when the level track was not playing, so stopping level music always
            // ends the ambient loop.
            if (music.musicType == MusicTypes.level && instance.ambienteSounds != null)
            {
                instance.StopCoroutine(instance.ambienteSounds);
            }
        }
    }

    /// <summary>
    /// Each step is a share of the starting volume, so any level reaches 0 in about one second. For
    /// example, 0.6 with deltaTime 0.02 loses 0.012 per frame. The source is left at volume 0, and
    /// StartMusic sets the volume again on both of its paths.
    /// </summary>
    private IEnumerator MusicFadeOut(AudioLibrary.MusicCollection musicData)
    {
        float fadeTime = 1f;
        float startVolume = musicData.audioSource.volume;
        float adjustedVolume = startVolume;

        while (adjustedVolume > 0)
        {
            adjustedVolume -= startVolume * Time.deltaTime / fadeTime;
            musicData.audioSource.volume = adjustedVolume;
            yield return null;
        }

        musicData.audioSource.volume = 0;
        musicData.audioSource.Stop();
    }

    /// <summary>
    /// Returns the first collection whose musicType matches. It returns null when there is no match
    /// or no library.
    /// </summary>
    private AudioLibrary.MusicCollection GetMusicData(MusicTypes type)
    {
        if (audioLibrary != null)
        {
            foreach (AudioLibrary.MusicCollection collection in audioLibrary.musicCollection)
            {
                if (collection.musicType == type)
                {
                    return collection;
                }
            }
        }

        return null;
    }

    #endregion

    #region Play SFX

    /// <summary>
    /// Plays at the camera's audio position with no range check.
    /// </summary>
    public static void PlayCollection(int type, AudioKinds kind = AudioKinds.general)
    {
        if (instance != null)
        {
            instance.PlayCollection(GetCollection(type, kind), MainCamera.GetAudioPos(), null);
        }
    }

    /// <summary>
    /// A call with only a type and a position binds here, not to the next overload. So it always
    /// uses the general kind with no range check.
    /// </summary>
    public static void PlayCollection(int type, Vector3 pos)
    {
        if (instance != null)
        {
            instance.PlayCollection(GetCollection(type), pos, null);
        }
    }

    public static void PlayCollection(int type, Vector3 pos, AudioKinds kind = AudioKinds.general, bool checkRange = false)
    {
        if (instance == null)
        {
            return;
        }

        // The range check runs only when asked for, and it tests the x coordinate alone.
        if (!checkRange || AudioInRange(pos.x))
        {
            instance.PlayCollection(GetCollection(type, kind), pos, null);
        }
    }

    public static void PlayCollection(int type, Vector3 pos, AudioKinds kind, ObjectKinds objectKind, bool checkRange = false)
    {
        if (instance == null)
        {
            return;
        }

        if (!checkRange || AudioInRange(pos.x))
        {
            instance.PlayCollection(GetCollection(type, kind, objectKind), pos, null);
        }
    }

    /// <summary>
    /// Passing a source plays on that source instead of the pool. It skips the 0.1 s repeat
    /// spacing, and the call is dropped if that source is busy.
    /// </summary>
    public static void PlayCollection(int type, AudioKinds kind, ObjectKinds objectKind, AudioSource source = null)
    {
        if (instance != null)
        {
            instance.PlayCollection(GetCollection(type, kind, objectKind), MainCamera.GetAudioPos(), source);
        }
    }

    /// <summary>
    /// The collection is resolved now but played after delay seconds. The sfx setting is checked
    /// only when the wait ends.
    /// </summary>
    public static void PlayCollectionDelayed(int type, float delay)
    {
        if (instance != null)
        {
            instance.StartCoroutine(instance.PlayCollectionRoutine(GetCollection(type), MainCamera.GetAudioPos(), delay));
        }
    }

    public static void PlayCollectionDelayed(int type, Vector3 pos, float delay)
    {
        if (instance != null)
        {
            instance.StartCoroutine(instance.PlayCollectionRoutine(GetCollection(type), pos, delay));
        }
    }

    public static void PlayCollectionDelayed(int type, AudioKinds kind, Vector3 pos, float delay)
    {
        if (instance != null)
        {
            instance.StartCoroutine(instance.PlayCollectionRoutine(GetCollection(type, kind), pos, delay));
        }
    }

    public static void PlayCollectionDelayed(int type, AudioKinds kind, ObjectKinds objectKind, Vector3 pos, float delay)
    {
        if (instance != null)
        {
            instance.StartCoroutine(instance.PlayCollectionRoutine(GetCollection(type, kind, objectKind), pos, delay));
        }
    }

    private IEnumerator PlayCollectionRoutine(AudioLibrary.SfxCollection collection, Vector3 pos, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayCollection(collection, pos, null);
    }

    /// <summary>
    /// Reads DataManager.saveData.gameSettings with no null check, so settings must be loaded
    /// before any effect plays.
    /// </summary>
    private void PlayCollection(AudioLibrary.SfxCollection collection, Vector3 pos, AudioSource source)
    {
        if (!DataManager.saveData.gameSettings.sfx || collection == null)
        {
            return;
        }

        int clipIndex = GetClipIndex(collection);
        // An empty clip array or a null clip slot plays nothing and leaves lastPlayTime and
        // recentlyPlayed unchanged.
        if (collection.soundClips.Length > clipIndex && collection.soundClips[clipIndex] != null)
        {
            float playOverDelay = Time.time - collection.lastPlayTime;
            // A pooled play that repeats the last clip within 0.1 s is pushed to 0.1 s after the
            // previous one. For example, last play at 10.00 and now 10.04 gives a delay of 0.06.
            // With one clip, every rapid repeat goes this way.
            if (source == null && playOverDelay < 0.1f && collection.recentlyPlayed.Count > 0 &&
                collection.recentlyPlayed[collection.recentlyPlayed.Count - 1] == clipIndex)
            {
                float delay = 0.1f - playOverDelay;
                PlayClipDelayed(collection.soundClips[clipIndex], pos, collection.force, delay, source);
                // lastPlayTime may point to the future while a delayed play is pending, so chained
                // repeats keep their spacing. With a pending play at 10.10 and now 10.05,
                // playOverDelay is -0.05, the delay is 0.15 and the play lands at 10.20.
                collection.lastPlayTime = Time.time + delay;
            }
            else
            {
                PlayClip(collection.soundClips[clipIndex], pos, collection.force, source);
                collection.lastPlayTime = Time.time;
            }

            // recentlyPlayed is capped at one less than the clip count, so with N clips the last
            // N-1 picks are avoided and the clip just played does not repeat. With one clip the
            // list holds a single entry and index 0 is always chosen.
            collection.recentlyPlayed.Add(clipIndex);
            if (collection.recentlyPlayed.Count > Mathf.Max(collection.soundClips.Length - 1, 1))
            {
                collection.recentlyPlayed.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// With no source given, a pooled source is taken, so any position applies only to pooled
    /// playback. If the pool has no free source and force is false, nothing plays.
    /// </summary>
    private static void PlayClip(AudioLibrary.SoundClip soundClip, Vector3 pos, bool force, AudioSource source)
    {
        if (instance == null || soundClip == null)
        {
            return;
        }

        if (source == null)
        {
            source = instance.GetAvailableAudioSource(force);
            if (source != null)
            {
                // The pooled source is moved to pos before playing, so it sounds from that point.
                source.transform.position = pos;
            }
        }
        else if (source.isPlaying)
        {
            // A caller-supplied source that is still playing is not interrupted, and the request
            // is dropped.
            return;
        }

        if (source != null)
        {
            source.volume = 1 + soundClip.AdjustVolume;
            source.clip = soundClip.audioFile;
            source.Play();
        }
    }

    /// <summary>
    /// The pooled source is chosen when the wait ends, not when the play is scheduled.
    /// </summary>
    private static void PlayClipDelayed(AudioLibrary.SoundClip clip, Vector3 pos, bool force, float delay, AudioSource source)
    {
        if (instance == null)
        {
            return;
        }

        instance.StartCoroutine(instance.PlayClipRoutine(clip, pos, force, delay, source));
    }

    private IEnumerator PlayClipRoutine(AudioLibrary.SoundClip clip, Vector3 pos, bool force, float delay, AudioSource source)
    {
        yield return new WaitForSeconds(delay);
        PlayClip(clip, pos, force, source);
    }

    /// <summary>
    /// Covers only the kinds not tied to an object: ambient, effect, skill and general. Music logs
    /// a warning and gives null. Every other kind falls through and returns null.
    /// </summary>
    public static AudioLibrary.SfxCollection GetCollection(int type, AudioKinds kind = AudioKinds.general)
    {
        if (audioLibrary == null)
        {
            return null;
        }

        AudioLibrary.SfxCollection collection = null;
        if (kind == AudioKinds.music)
        {
            Helper.LogWarning("You are trying to play music as a soundEffect Collection");
            return null;
        }
        else if (kind == AudioKinds.ambient)
        {
            collection = FindCollection(audioLibrary.ambientCollections, type);
        }
        else if (kind == AudioKinds.effect)
        {
            collection = FindCollection(audioLibrary.damageEffectCollections, type);
        }
        else if (kind == AudioKinds.skill)
        {
            collection = FindCollection(audioLibrary.skillCollections, type);
        }
        else if (kind == AudioKinds.general)
        {
            collection = FindCollection(audioLibrary.generalCollections, type);
        }

        return collection;
    }

    /// <summary>
    /// Per-type collections are tried first, then shared defaults in npcDefaultCollections. Enemies
    /// also have a category tier between the two. Combinations with no branch, such as tower walk,
    /// leave collection null for the final fallback.
    /// </summary>
    public static AudioLibrary.SfxCollection GetCollection(int type, AudioKinds kind, ObjectKinds objectKind)
    {
        if (audioLibrary == null)
        {
            return null;
        }

        AudioLibrary.SfxCollection collection = null;

        if (objectKind == ObjectKinds.player)
        {
            if (kind == AudioKinds.melee)
            {
                collection = FindCollection(audioLibrary.unitAttackCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitMelee);
                }
            }
            else if (kind == AudioKinds.ranged)
            {
                // For the player, ranged never looks up a per-type collection. It tries the
                // playerRanged default and then the unitRanged one.
                collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.playerRanged);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitRanged);
                }
            }
            else if (kind == AudioKinds.damage)
            {
                collection = FindCollection(audioLibrary.unitDamageCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitDamage);
                }
            }
            else if (kind == AudioKinds.death)
            {
                collection = FindCollection(audioLibrary.unitDeathCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitDeath);
                }
            }
            else if (kind == AudioKinds.walk)
            {
                collection = FindCollection(audioLibrary.unitWalkCollections, type);
            }
        }
        else if (objectKind == ObjectKinds.unit)
        {
            // For units, ranged attacks read the same per-type attack collections as melee. Only
            // the default differs.
            if (kind == AudioKinds.melee)
            {
                collection = FindCollection(audioLibrary.unitAttackCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitMelee);
                }
            }
            else if (kind == AudioKinds.ranged)
            {
                collection = FindCollection(audioLibrary.unitAttackCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitRanged);
                }
            }
            else if (kind == AudioKinds.damage)
            {
                collection = FindCollection(audioLibrary.unitDamageCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitDamage);
                }
            }
            else if (kind == AudioKinds.death)
            {
                collection = FindCollection(audioLibrary.unitDeathCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.unitDeath);
                }
            }
            else if (kind == AudioKinds.walk)
            {
                collection = FindCollection(audioLibrary.unitWalkCollections, type);
            }
        }
        else if (objectKind == ObjectKinds.tower)
        {
            // Towers treat melee and ranged alike. Both use towerAttackCollections and the
            // towerRanged default.
            if (kind == AudioKinds.melee || kind == AudioKinds.ranged)
            {
                collection = FindCollection(audioLibrary.towerAttackCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.towerRanged);
                }
            }
            else if (kind == AudioKinds.damage)
            {
                collection = FindCollection(audioLibrary.towerDamageCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.towerDamage);
                }
            }
            else if (kind == AudioKinds.death)
            {
                collection = FindCollection(audioLibrary.towerDeathCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.towerDeath);
                }
            }
        }
        else if (objectKind == ObjectKinds.enemy)
        {
            if (kind == AudioKinds.melee)
            {
                // Enemies resolve in three tiers: per enemy type, then the category from
                // Helper.GetEnemyCategory applied to type as an EnemyTypes, then the enemy
                // default.
                collection = FindCollection(audioLibrary.enemyAttackCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.enemyCategoryAttackCollections, (int)Helper.GetEnemyCategory((EnemyTypes)type));
                }
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.enemyMelee);
                }
            }
            else if (kind == AudioKinds.ranged)
            {
                collection = FindCollection(audioLibrary.enemyAttackCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.enemyCategoryAttackCollections, (int)Helper.GetEnemyCategory((EnemyTypes)type));
                }
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.enemyRanged);
                }
            }
            else if (kind == AudioKinds.damage)
            {
                collection = FindCollection(audioLibrary.enemyDamageCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.enemyCategoryDamageCollections, (int)Helper.GetEnemyCategory((EnemyTypes)type));
                }
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.enemyDamage);
                }
            }
            else if (kind == AudioKinds.death)
            {
                collection = FindCollection(audioLibrary.enemyDeathCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.enemyCategoryDeathCollections, (int)Helper.GetEnemyCategory((EnemyTypes)type));
                }
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.npcDefaultCollections, (int)NpcDefaultAudioTypes.enemyDeath);
                }
            }
            else if (kind == AudioKinds.walk)
            {
                collection = FindCollection(audioLibrary.enemyWalkCollections, type);
                if (collection == null)
                {
                    collection = FindCollection(audioLibrary.enemyCategoryWalkCollections, (int)Helper.GetEnemyCategory((EnemyTypes)type));
                }
            }
        }

        // The two-argument lookup only knows ambient, effect, skill and general. So melee, ranged,
        // damage, death and walk end as null here when nothing earlier matched.
        if (collection == null)
        {
            collection = GetCollection(type, kind);
        }

        return collection;
    }

    /// <summary>
    /// Range is inclusive and horizontal only. With the camera at x = 100, positions from 70 to 130
    /// play and 131 does not.
    /// </summary>
    private static bool AudioInRange(float xPos)
    {
        if (xPos < MainCamera.GetPos().x - 30 || xPos > MainCamera.GetPos().x + 30)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Linear scan that returns the first collection whose type matches, or null if none does.
    /// </summary>
    private static AudioLibrary.SfxCollection FindCollection(AudioLibrary.SfxCollection[] audioCollections, int type)
    {
        foreach (AudioLibrary.SfxCollection collection in audioCollections)
        {
            if (collection.type == type)
            {
                return collection;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the lowest index whose clip is non-null and not in recentlyPlayed. If none of the
    /// indexes before the last qualifies, it returns the last index without checking it. With three
    /// clips this rotates: recent [1,2] gives 0, [2,0] gives 1, and [0,1] gives 2, so picks cycle
    /// 0, 1, 2 in order rather than at random.
    /// </summary>
    private int GetClipIndex(AudioLibrary.SfxCollection collection)
    {
        int index = 0;
        if (collection != null)
        {
            // With zero or one clip, index 0 is returned. For an empty array the length check in
            // PlayCollection then blocks playback.
            if (collection.soundClips.Length > 1)
            {
                for (int i = 1; i < collection.soundClips.Length; i++)
                {
                    if (collection.soundClips[index] != null && !collection.recentlyPlayed.Contains(index))
                    {
                        break;
                    }
                    else
                    {
                        index = i;
                    }
                }
            }
        }

        return index;
    }

    /// <summary>
    /// Returns the first pooled source that is not playing. If all are busy, it returns null unless
    /// force is set. An empty pool always gives null.
    /// </summary>
    private AudioSource GetAvailableAudioSource(bool force)
    {
        AudioSource source = null;

        for (int i = 0; i < sfxSources.Count; i++)
        {
            if (!sfxSources[i].isPlaying)
            {
                source = sfxSources[i];
                break;
            }
            else if (i == sfxSources.Count - 1 && force)
            {
                // Forced plays always take the first pooled source and cut off whatever it was
                // playing.
                source = sfxSources[0];
                break;
            }
        }

        return source;
    }

    #endregion
}
