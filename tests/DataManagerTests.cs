using UnityEngine;
using Xunit;

/// <summary>
/// The save layer: progress kept across a restart; a save that cannot be read starts anew.
/// </summary>
[Collection("Game")]
public class DataManagerTests
{
    [Fact]
    public void SavedProgressComesBackAfterARestart() {
        Game.Restart();
        DataManager.Load();
        SaveData.Level level = DataManager.saveData.levels.GetValue(3);
        level.played = true;
        level.victory = 1;
        level.stars = 2;
        DataManager.SetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent, 2);
        DataManager.saveData.gameSettings.music = false;
        DataManager.Save();

        // keepSave keeps the PlayerPrefs folder, so Load reads what Save wrote before the restart.
        Game.Restart(keepSave: true);
        DataManager.Load();

        Assert.Equal(2, DataManager.GetLevelStarAmount(3));
        Assert.Equal(3, DataManager.GetHighestVictoryLevelPlayed());
        Assert.Equal(2, DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent));
        // Diamonds left are the start amount minus the 2 spent.
        Assert.Equal(Settings.boostStartAmount - 2, DataManager.GetCollectableAmount(CollectableTypes.diamond));
        Assert.False(DataManager.saveData.gameSettings.music);
    }

    [Fact]
    public void ASaveThatCannotBeDecryptedLoadsAsAFirstStart() {
        Game.Restart();
        // Puts text that is no encrypted save under the key this test overwrites, before Load
        // reads the save.
        PlayerPrefs.SetString("d", "not an encrypted save");

        DataManager.Load();

        Assert.True(DataManager.loadComplete);
        // -1 means no level has been played, as on a first start.
        Assert.Equal(-1, DataManager.GetHighestLevelPlayed());
        Assert.Equal(1, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.farmer));
        Assert.Equal(Settings.boostStartAmount, DataManager.GetCollectableAmount(CollectableTypes.diamond));
    }
}
