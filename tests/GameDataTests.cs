/*
 * Exercises the game's data layer without loading any scene. GameData.Init fills the tables before
 * each test; the tests then read boss, stat, spawn and text data from them, run DataManager's
 * unlock logic on a fresh save, and call the row and list helpers directly. Tests that replace
 * DataManager.saveData restore a new checked save and clear the unlock window's info in finally.
 * Later tests in the shared collection then start from the same state even when an assertion
 * fails.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// GameData, CSVReader and the data files, through the game's own code.
/// </summary>
[Collection("Game")]
public class GameDataTests
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so this constructor runs Init
    /// before every fact.
    /// </summary>
    public GameDataTests() {
        GameData.Init();
    }

    [Fact]
    public void WorldsLastLevelIsABossLevelOfThatWorldsBoss() {
        // A PlayData built straight from level 10 must mark a boss level with the forest boss.
        PlayData playData = new PlayData(10);

        Assert.True(playData.bossLevel);
        Assert.Equal(EnemyTypes.forestBoss, playData.bossType);
        // Each world's last level is world times levelsPerWorld. Its boss's enum name is the map's
        // name plus "Boss", so forest gives "forestBoss". The end map is the exception, and its
        // boss is named enderman.
        for (int world = 1; world <= Settings.worldsAmount; world++) {
            MapTypes map = Helper.GetMapType(world * Settings.levelsPerWorld);
            string boss = (map == MapTypes.end ? "enderman" : map.ToString()) + "Boss";
            Assert.Equal(boss, new PlayData(world * Settings.levelsPerWorld).bossType.ToString());
        }
    }

    [Fact]
    public void SwordmanIsStrongerAtLevelTwo() {
        // Stats come from kind, type and level. The attack data also carries its owner's kind and
        // level, which must read unit and 2 here.
        GameData.NpcData level1 = GameData.GetNpcData(ObjectKinds.unit, (int)UnitTypes.swordman, 1);
        GameData.NpcData level2 = GameData.GetNpcData(ObjectKinds.unit, (int)UnitTypes.swordman, 2);

        Assert.True(level2.hp > level1.hp);
        Assert.True(level2.attackData.dmg > level1.attackData.dmg);
        Assert.Equal(ObjectKinds.unit, level2.attackData.objectKind);
        Assert.Equal(2, level2.attackData.level);
    }

    [Fact]
    public void WinningAUnitsUnlockLevelUnlocksIt() {
        // A new SaveData run through CheckIntegrity leaves the swordman at level 0, so the unlock
        // below can be seen.
        DataManager.saveData = new SaveData();
        DataManager.CheckIntegrity(DataManager.saveData);
        UI.UnlockWindow.unlockInfo = null;
        try {
            int level = GameData.units[UnitTypes.swordman].unlockLevel;
            Assert.Equal(0, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.swordman));

            // Passing the swordman's unlockLevel raises it to level 1 and leaves an unlockInfo
            // naming the unit kind and the swordman type.
            DataManager.CheckUnlock(level);

            Assert.Equal(1, DataManager.GetLevel(ObjectKinds.unit, (int)UnitTypes.swordman));
            Assert.NotNull(UI.UnlockWindow.unlockInfo);
            Assert.Equal(ObjectKinds.unit, UI.UnlockWindow.unlockInfo.objectKind);
            Assert.Equal((int)UnitTypes.swordman, UI.UnlockWindow.unlockInfo.objectType);
        }
        finally {
            UI.UnlockWindow.unlockInfo = null;
            DataManager.saveData = new SaveData();
            DataManager.CheckIntegrity(DataManager.saveData);
        }
    }

    [Fact]
    public void WinningTheFirstLevelsUnlocksEverythingAndTheTutorialNothing() {
        DataManager.saveData = new SaveData();
        DataManager.CheckIntegrity(DataManager.saveData);
        UI.UnlockWindow.unlockInfo = null;
        try {
            // Level 0, the tutorial, unlocks nothing and leaves unlockInfo null.
            DataManager.CheckUnlock(0);
            Assert.Null(UI.UnlockWindow.unlockInfo);

            // Every level from 1 up to one below fullVersionLevelLock is passed with false as the
            // second argument. Afterwards every unit, tower and skill must be at level 1 or
            // higher.
            for (int level = 1; level < Settings.fullVersionLevelLock; level++) {
                DataManager.CheckUnlock(level, false);
            }

            foreach (UnitTypes type in Enum.GetValues(typeof(UnitTypes))) {
                // The player entry of UnitTypes is stored under the player kind, not the unit
                // kind; EveryTypeHasStats makes the same split.
                ObjectKinds kind = type == UnitTypes.player ? ObjectKinds.player : ObjectKinds.unit;
                Assert.True(DataManager.GetLevel(kind, (int)type) >= 1, type.ToString());
            }
            foreach (TowerTypes type in Enum.GetValues(typeof(TowerTypes))) {
                Assert.True(DataManager.GetLevel(ObjectKinds.tower, (int)type) >= 1, type.ToString());
            }
            foreach (SkillTypes type in Enum.GetValues(typeof(SkillTypes))) {
                Assert.True(DataManager.GetLevel(ObjectKinds.skill, (int)type) >= 1, type.ToString());
            }
        }
        finally {
            UI.UnlockWindow.unlockInfo = null;
            DataManager.saveData = new SaveData();
            DataManager.CheckIntegrity(DataManager.saveData);
        }
    }

    [Fact]
    public void EveryLevelAndEveryMapHasSpawnData() {
        // Levels run from 0 to worldsAmount times levelsPerWorld inclusive, so the tutorial level
        // 0 needs spawn data too. Each map needs at least three endless waves.
        for (int level = 0; level <= Settings.worldsAmount * Settings.levelsPerWorld; level++) {
            Assert.True(GameData.levelSpawn.ContainsKey(level), "level " + level);
        }
        foreach (MapTypes map in Enum.GetValues(typeof(MapTypes))) {
            Assert.True(GameData.endlessLevelSpawn.ContainsKey(map) && GameData.endlessLevelSpawn[map].Count >= 3, map.ToString());
        }
    }

    [Fact]
    public void EveryTypeHasStats() {
        foreach (UnitTypes type in Enum.GetValues(typeof(UnitTypes))) {
            ObjectKinds kind = type == UnitTypes.player ? ObjectKinds.player : ObjectKinds.unit;
            Assert.True(GameData.GetNpcData(kind, (int)type, 1).hp > 0, type.ToString());
        }
        foreach (TowerTypes type in Enum.GetValues(typeof(TowerTypes))) {
            Assert.True(GameData.GetNpcData(ObjectKinds.tower, (int)type, 1).hp > 0, type.ToString());
        }
        foreach (SkillTypes type in Enum.GetValues(typeof(SkillTypes))) {
            // Skills are checked by a refresh time above zero instead of hp.
            Assert.True(GameData.GetSkillData((int)type, 1).refresh > 0, type.ToString());
        }
        foreach (EnemyTypes type in Enum.GetValues(typeof(EnemyTypes))) {
            Assert.True(GameData.GetNpcData(ObjectKinds.enemy, (int)type, 1).hp > 0, type.ToString());
        }
    }

    [Fact]
    public void EveryTextHasEnglishAndGerman() {
        Dictionary<string, Dictionary<string, object>> rows = new Dictionary<string, Dictionary<string, object>>();
        // Rows are keyed by their id column, so a later row with the same id replaces an earlier
        // one.
        foreach (Dictionary<string, object> row in CSVReader.Read(Settings.textTranslationFile)) {
            rows[row.TryGetString("id", string.Empty)] = row;
        }

        foreach (TextTypes key in Enum.GetValues(typeof(TextTypes))) {
            Assert.True(rows.ContainsKey(key.ToString()), key.ToString());
            // IsType requires the exact type string, so a cell read as any other type fails the
            // check.
            Assert.IsType<string>(rows[key.ToString()]["english"]);
            Assert.IsType<string>(rows[key.ToString()]["german"]);
        }
    }

    [Fact]
    public void TheRowAndListHelpersKeepFractionsAndRefuseRepeats() {
        // The text "1.5" must parse to 1.5 through both the out form and the default-value form.
        Dictionary<string, object> row = new Dictionary<string, object> { { "atkSpeed", "1.5" } };
        Assert.True(row.TryGetFloat("atkSpeed", out float speed));
        Assert.Equal(1.5f, speed);
        Assert.Equal(1.5f, row.TryGetFloat("atkSpeed", 0f));

        List<int> list = new List<int> { 1 };
        // TryAdd refuses a value already in the list and leaves the count at one.
        Assert.False(list.TryAdd(1));
        Assert.Single(list);

        // RemoveLastWord cuts "fireTower" down to "fire".
        Assert.Equal("fire", Helper.RemoveLastWord("fireTower"));
    }
}
