using UnityEngine;
using Xunit;

/// <summary>
/// The save layer: what a first start holds.
/// </summary>
[Collection("Game")]
public class DataManagerTests
{
    [Fact]
    public void CheckIntegrityFillsAFirstStartSave() {
        DataManager.saveData = new SaveData();

        DataManager.CheckIntegrity(DataManager.saveData);

        SaveData data = DataManager.saveData;
        for (int lv = 0; lv <= Settings.worldsAmount * Settings.levelsPerWorld; lv++) {
            Assert.NotNull(data.levels.GetValue(lv));
        }
        foreach (int type in Helper.GetEnumValuesAsInt<UnitTypes>()) {
            Assert.NotNull(data.units.GetValue(type));
        }
        foreach (int type in Helper.GetEnumValuesAsInt<TowerTypes>()) {
            Assert.NotNull(data.towers.GetValue(type));
        }
        foreach (int type in Helper.GetEnumValuesAsInt<SkillTypes>()) {
            Assert.NotNull(data.skills.GetValue(type));
        }
        Assert.Equal(1, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.farmer));
        Assert.Equal(0, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.swordman));
        Assert.Equal(Settings.boostStartAmount, DataManager.GetCollectableAmount(CollectableTypes.diamond));
    }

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

        Game.Restart(keepSave: true);
        DataManager.Load();

        Assert.Equal(2, DataManager.GetLevelStarAmount(3));
        Assert.Equal(3, DataManager.GetHighestVictoryLevelPlayed());
        Assert.Equal(2, DataManager.GetCollectableAmount(CollectableTypes.diamond, AmountTypes.spent));
        Assert.Equal(Settings.boostStartAmount - 2, DataManager.GetCollectableAmount(CollectableTypes.diamond));
        Assert.False(DataManager.saveData.gameSettings.music);
    }

    [Fact]
    public void ASaveThatCannotBeDecryptedLoadsAsAFirstStart() {
        Game.Restart();
        PlayerPrefs.SetString("d", "not an encrypted save");

        DataManager.Load();

        Assert.True(DataManager.loadComplete);
        Assert.Equal(-1, DataManager.GetHighestLevelPlayed());
        Assert.Equal(1, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.farmer));
        Assert.Equal(Settings.boostStartAmount, DataManager.GetCollectableAmount(CollectableTypes.diamond));
    }
}
