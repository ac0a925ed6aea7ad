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
}
