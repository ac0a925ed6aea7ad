/*
 * Checks which music the loaded scenes play and how AudioManager plays effects under the save's
 * sound setting. Every assertion reads live AudioSource state after frames have run. Music sources
 * are found by their clip among the instantiated music copies, and effects are counted among the
 * effect copies that are playing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 13: music per scene and effects through AudioManager, muted per settings.
/// </summary>
[Collection("Game")]
public class AudioTests
{
    /// <summary>
    /// Single throws when no music copy or more than one carries the clip, so every call also
    /// asserts that exactly one music source holds that clip. The "(Clone)" suffix is the name
    /// Unity gives an instantiated copy of a prefab.
    /// </summary>
    public static AudioSource Music(string clip) {
        return Host.FindAll<AudioSource>().Single(s => s.name == "MusicSource(Clone)" && s.clip.name == clip);
    }

    /// <summary>
    /// Only effect copies playing at this moment count, so a clip that has already ended is not
    /// seen.
    /// </summary>
    static int EffectsPlaying() {
        return Host.FindAll<AudioSource>().Count(s => s.name == "SfxSource(Clone)" && s.isPlaying);
    }

    [Fact]
    public void TheMenuPlaysMenuMusic() {
        Game.Boot();

        Assert.True(Music("menu").isPlaying);
        Assert.False(Music("level").isPlaying);
    }

    [Fact]
    public void ALevelPlaysLevelMusic() {
        Play.Level1();
        Host.Run(1.5f);

        Assert.True(Music("level").isPlaying);
        Assert.False(Music("menu").isPlaying);
    }

    [Fact]
    public void EffectsFollowTheSoundSetting() {
        Game.Boot();
        Host.Run(2f);
        // The setting is changed in the save after boot, and each PlayCollection call reads it:
        // zero effects while it is off, one once it is back on.
        DataManager.saveData.gameSettings.sfx = false;

        AudioManager.PlayCollection((int)AudioTypes.collectGold);
        Assert.Equal(0, EffectsPlaying());

        DataManager.saveData.gameSettings.sfx = true;
        AudioManager.PlayCollection((int)AudioTypes.collectGold);
        Assert.Equal(1, EffectsPlaying());
    }

    [Fact]
    public void ACollectionWithoutClipsPlaysNothing() {
        Game.Boot();
        Host.Run(2f);

        // The none collection must play nothing and log no error.
        AudioManager.PlayCollection((int)AudioTypes.none);

        Assert.Equal(0, EffectsPlaying());
        Assert.Empty(Host.errors);
    }
}
