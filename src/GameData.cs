using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's stats, spawn lists and unlock levels, read from the data files that Settings names.
/// The stat files hold each type's values at level 1, in columns named after GameDataTypes where a
/// member fits. The files in Settings.upgradeDataPath hold, per kind and level, the factor each
/// stat is multiplied by and the diamonds the next upgrade costs.
/// </summary>
public static class GameData
{
    public static bool init { get; private set; }

    /// <summary>
    /// Key is the level number.
    /// </summary>
    public static Dictionary<int, List<SpawnData>> levelSpawn = new Dictionary<int, List<SpawnData>>();
    /// <summary>
    /// Inner key is the wave number.
    /// </summary>
    public static Dictionary<MapTypes, Dictionary<int, List<SpawnData>>> endlessLevelSpawn = new Dictionary<MapTypes, Dictionary<int, List<SpawnData>>>();
    public static Dictionary<UnitTypes, NpcData> units = new Dictionary<UnitTypes, NpcData>();
    public static Dictionary<TowerTypes, NpcData> towers = new Dictionary<TowerTypes, NpcData>();
    public static Dictionary<SkillTypes, SkillData> skills = new Dictionary<SkillTypes, SkillData>();

    /// <summary>
    /// Stats at map level 1: the row of the enemy's category with its own row of the specific
    /// file laid over it.
    /// </summary>
    static Dictionary<EnemyTypes, NpcData> enemies = new Dictionary<EnemyTypes, NpcData>();
    /// <summary>
    /// Per kind, the rows of its upgrade file by level.
    /// </summary>
    static Dictionary<ObjectKinds, Dictionary<int, Dictionary<string, object>>> upgrades = new Dictionary<ObjectKinds, Dictionary<int, Dictionary<string, object>>>();
    /// <summary>
    /// The file names in Settings.upgradeDataPath. Enemy levels are map levels, the others upgrade
    /// levels.
    /// </summary>
    static readonly Dictionary<ObjectKinds, string> upgradeFiles = new Dictionary<ObjectKinds, string> {
        { ObjectKinds.player, "Player" },
        { ObjectKinds.unit, "Unit" },
        { ObjectKinds.tower, "Tower" },
        { ObjectKinds.skill, "Skill" },
        { ObjectKinds.enemy, "Enemy" },
    };

    // Column names that no GameDataTypes member fits.
    const string effectDmgColumn = "effectDmg";
    const string atkRangeIsAeColumn = "atkRangeIsAe";
    const string scaleColumn = "scale";
    const string unlockLevelColumn = "unlockLevel";
    const string upgradeCostColumn = "upgradeCost";
    const string levelColumn = "level";
    const string waveColumn = "wave";
    const string protectionTimeColumn = "protectionTime";
    const string dropAmountColumn = "dropAmount";

    [System.Serializable]
    public struct NpcData {
        public float hp, maxHp, atkRange, atkSpeed, speed, regeneration, scale, refresh;
        public bool atkRangeIsAe;
        public int energyCost, unlockLevel, upgradeCost;
        public AttackTypes attackType;
        public ProjectileTypes projectileType;
        public AttackData attackData;
    }

    [System.Serializable]
    public struct SkillData {
        public AttackData attackData;
        public float duration, refresh;
        public int unlockLevel, upgradeCost;
    }

    [System.Serializable]
    public struct AttackData {
        public float dmg, effectDmg, damageEffectTime, knockback, aeRange;
        public EffectTypes damageEffectType;
        public int level;
        public ObjectKinds objectKind;
    }

    [System.Serializable]
    public struct SpawnData {
        public EnemyTypes enemyType;
        public float time, protectionTime;
        public int dropAmount;
    }

    /// <summary>
    /// Reads every data file again, so a second call starts from empty tables.
    /// </summary>
    public static void Init() {
        init = false;
        levelSpawn.Clear();
        endlessLevelSpawn.Clear();
        units.Clear();
        towers.Clear();
        skills.Clear();
        enemies.Clear();
        upgrades.Clear();

        LoadUpgrades();
        LoadUnits();
        LoadTowers();
        LoadSkills();
        LoadEnemies();
        LoadLevelSpawn();
        LoadEndlessSpawn();

        Helper.Log("GameData loaded: " + units.Count + " units, " + towers.Count + " towers, " + skills.Count + " skills, "
            + enemies.Count + " enemies, " + levelSpawn.Count + " levels, " + endlessLevelSpawn.Count + " endless maps");
        init = true;
    }

    /// <summary>
    /// Stats of a unit, tower, enemy or the player at a level. Units, towers and the player take
    /// their upgrade level (0, locked, reads as 1), enemies the map level (1 to worldsAmount).
    /// </summary>
    public static NpcData GetNpcData(ObjectKinds kind, int type, int level) {
        NpcData data = new NpcData();
        bool found = false;
        int maxLevel = Settings.maxUpgradeLevel;
        ObjectKinds upgradeKind = kind;
        switch (kind) {
            case ObjectKinds.player:
            case ObjectKinds.unit:
                found = units.TryGetValue((UnitTypes)type, out data);
                if (type == (int)UnitTypes.player) {
                    upgradeKind = ObjectKinds.player;
                }
                break;
            case ObjectKinds.tower:
                found = towers.TryGetValue((TowerTypes)type, out data);
                break;
            case ObjectKinds.enemy:
                found = enemies.TryGetValue((EnemyTypes)type, out data);
                maxLevel = Settings.worldsAmount;
                break;
        }
        if (!found) {
            Helper.LogWarning("Missing data for: " + kind + ", enum id: " + type);
            return data;
        }

        level = Mathf.Clamp(level, 1, maxLevel);
        Dictionary<string, object> factors = GetUpgradeRow(upgradeKind, level);
        data.hp *= Factor(factors, GameDataTypes.hp.ToString());
        data.maxHp = data.hp;
        data.regeneration *= Factor(factors, GameDataTypes.regeneration.ToString());
        data.speed *= Factor(factors, GameDataTypes.speed.ToString());
        data.attackData.dmg *= Factor(factors, GameDataTypes.dmg.ToString());
        data.attackData.effectDmg *= Factor(factors, effectDmgColumn);
        data.attackData.damageEffectTime *= Factor(factors, GameDataTypes.effectTime.ToString());
        data.attackData.knockback *= Factor(factors, GameDataTypes.knockback.ToString());
        data.attackData.level = level;
        data.attackData.objectKind = kind;
        if (factors != null) {
            data.upgradeCost = factors.TryGetInt(upgradeCostColumn, 0);
        }
        return data;
    }

    /// <summary>
    /// Stats of a skill at an upgrade level (0, locked, reads as 1).
    /// </summary>
    public static SkillData GetSkillData(int type, int level) {
        SkillData data;
        if (!skills.TryGetValue((SkillTypes)type, out data)) {
            Helper.LogWarning("Missing data for skill, enum id: " + type);
            return new SkillData();
        }

        level = Mathf.Clamp(level, 1, Settings.maxUpgradeLevel);
        Dictionary<string, object> factors = GetUpgradeRow(ObjectKinds.skill, level);
        data.attackData.dmg *= Factor(factors, GameDataTypes.dmg.ToString());
        data.attackData.effectDmg *= Factor(factors, effectDmgColumn);
        data.attackData.damageEffectTime *= Factor(factors, GameDataTypes.effectTime.ToString());
        data.attackData.knockback *= Factor(factors, GameDataTypes.knockback.ToString());
        data.duration *= Factor(factors, GameDataTypes.duration.ToString());
        data.refresh *= Factor(factors, GameDataTypes.refresh.ToString());
        data.attackData.level = level;
        if (factors != null) {
            data.upgradeCost = factors.TryGetInt(upgradeCostColumn, 0);
        }
        return data;
    }

    static Dictionary<string, object> GetUpgradeRow(ObjectKinds kind, int level) {
        Dictionary<int, Dictionary<string, object>> levels;
        Dictionary<string, object> row;
        if (upgrades.TryGetValue(kind, out levels) && levels.TryGetValue(level, out row)) {
            return row;
        }
        return null;
    }

    /// <summary>
    /// A stat the upgrade row leaves out keeps its level 1 value.
    /// </summary>
    static float Factor(Dictionary<string, object> factors, string column) {
        if (factors == null) {
            return 1f;
        }
        return factors.TryGetDouble(column, 1f);
    }

    static void LoadUpgrades() {
        foreach (KeyValuePair<ObjectKinds, string> file in upgradeFiles) {
            Dictionary<int, Dictionary<string, object>> levels = new Dictionary<int, Dictionary<string, object>>();
            foreach (Dictionary<string, object> row in CSVReader.Read(Settings.upgradeDataPath + file.Value)) {
                int level;
                if (row.TryGetInt(levelColumn, out level)) {
                    levels[level] = row;
                }
                else {
                    Helper.LogWarning("Upgrade row without level in: " + file.Value);
                }
            }
            upgrades[file.Key] = levels;
        }
    }

    /// <summary>
    /// The rows of a data file by the value of T that their name column holds; a row whose name
    /// is not a T is left out with a warning.
    /// </summary>
    static Dictionary<T, Dictionary<string, object>> ReadByName<T>(string file) where T : IComparable, IFormattable, IConvertible {
        Dictionary<T, Dictionary<string, object>> rows = new Dictionary<T, Dictionary<string, object>>();
        foreach (Dictionary<string, object> row in CSVReader.Read(file)) {
            T type;
            if (row.TryGetEnum(GameDataTypes.name.ToString(), out type)) {
                rows[type] = row;
            }
            else {
                Helper.LogWarning("Unknown " + typeof(T).Name + " in " + file + ": " + row.TryGetString(GameDataTypes.name.ToString(), string.Empty));
            }
        }
        return rows;
    }

    static void LoadUnits() {
        foreach (KeyValuePair<UnitTypes, Dictionary<string, object>> row in ReadByName<UnitTypes>(Settings.unitFile)) {
            units[row.Key] = ReadNpc(row.Value, row.Key == UnitTypes.player ? ObjectKinds.player : ObjectKinds.unit);
        }
    }

    static void LoadTowers() {
        foreach (KeyValuePair<TowerTypes, Dictionary<string, object>> row in ReadByName<TowerTypes>(Settings.towerFile)) {
            towers[row.Key] = ReadNpc(row.Value, ObjectKinds.tower);
        }
    }

    static void LoadSkills() {
        foreach (KeyValuePair<SkillTypes, Dictionary<string, object>> row in ReadByName<SkillTypes>(Settings.skillFile)) {
            SkillData data = new SkillData();
            data.attackData = ReadAttack(row.Value, ObjectKinds.skill);
            data.duration = row.Value.TryGetDouble(GameDataTypes.duration.ToString(), 0f);
            data.refresh = row.Value.TryGetDouble(GameDataTypes.refresh.ToString(), 0f);
            data.unlockLevel = row.Value.TryGetInt(unlockLevelColumn, 0);
            skills[row.Key] = data;
        }
    }

    /// <summary>
    /// Every enemy type gets the row of its category (Helper.GetEnemyCategory, normal if its
    /// category has none), with the values of its own row in the specific file put over it.
    /// </summary>
    static void LoadEnemies() {
        Dictionary<EnemyCategories, Dictionary<string, object>> categories = ReadByName<EnemyCategories>(Settings.enemyFile);
        Dictionary<EnemyTypes, Dictionary<string, object>> specific = ReadByName<EnemyTypes>(Settings.enemyFileSpecific);

        foreach (EnemyTypes type in Helper.GetEnumValues<EnemyTypes>()) {
            Dictionary<string, object> baseRow;
            if (!categories.TryGetValue(Helper.GetEnemyCategory(type), out baseRow) && !categories.TryGetValue(EnemyCategories.normal, out baseRow)) {
                Helper.LogWarning("Missing enemy data for: " + type);
                continue;
            }
            Dictionary<string, object> row = new Dictionary<string, object>(baseRow);
            Dictionary<string, object> ownRow;
            if (specific.TryGetValue(type, out ownRow)) {
                foreach (KeyValuePair<string, object> value in ownRow) {
                    row[value.Key] = value.Value;
                }
            }
            enemies[type] = ReadNpc(row, ObjectKinds.enemy);
        }
    }

    /// <summary>
    /// A row with a projectile is a ranged attacker; without one it fights in melee.
    /// </summary>
    static NpcData ReadNpc(Dictionary<string, object> row, ObjectKinds kind) {
        NpcData data = new NpcData();
        data.hp = row.TryGetDouble(GameDataTypes.hp.ToString(), 0f);
        data.maxHp = data.hp;
        data.atkRange = row.TryGetDouble(GameDataTypes.atkRange.ToString(), 0f);
        data.atkSpeed = row.TryGetDouble(GameDataTypes.atkSpeed.ToString(), 0f);
        data.speed = row.TryGetDouble(GameDataTypes.speed.ToString(), 0f);
        data.regeneration = row.TryGetDouble(GameDataTypes.regeneration.ToString(), 0f);
        data.scale = row.TryGetDouble(scaleColumn, 1f);
        data.refresh = row.TryGetDouble(GameDataTypes.refresh.ToString(), 0f);
        data.atkRangeIsAe = row.TryGetInt(atkRangeIsAeColumn, 0) != 0;
        data.energyCost = row.TryGetInt(GameDataTypes.cost.ToString(), 0);
        data.unlockLevel = row.TryGetInt(unlockLevelColumn, 0);
        data.projectileType = row.TryGetEnum(GameDataTypes.projectile.ToString(), ProjectileTypes.none);
        data.attackType = data.projectileType == ProjectileTypes.none ? AttackTypes.melee : AttackTypes.ranged;
        data.attackData = ReadAttack(row, kind);
        return data;
    }

    /// <summary>
    /// With no effect column the damage effect stays none, and Npc.NpcInit gives ranged attackers
    /// the effect of their projectile and melee attackers Settings.MeleeEffectType.
    /// </summary>
    static AttackData ReadAttack(Dictionary<string, object> row, ObjectKinds kind) {
        AttackData data = new AttackData();
        data.dmg = row.TryGetDouble(GameDataTypes.dmg.ToString(), 0f);
        data.effectDmg = row.TryGetDouble(effectDmgColumn, 0f);
        data.damageEffectTime = row.TryGetDouble(GameDataTypes.effectTime.ToString(), 0f);
        data.knockback = row.TryGetDouble(GameDataTypes.knockback.ToString(), 0f);
        data.aeRange = row.TryGetDouble(GameDataTypes.aeRange.ToString(), 0f);
        data.damageEffectType = row.TryGetEnum(GameDataTypes.effect.ToString(), EffectTypes.none);
        data.level = 1;
        data.objectKind = kind;
        return data;
    }

    /// <summary>
    /// One file per level, named by its number: 0 is the tutorial, then levelsPerWorld levels for
    /// each world.
    /// </summary>
    static void LoadLevelSpawn() {
        int lastLevel = Settings.worldsAmount * Settings.levelsPerWorld;
        for (int lv = 0; lv <= lastLevel; lv++) {
            List<SpawnData> list = ReadSpawnList(CSVReader.Read(Settings.levelSpawnPath + lv));
            if (list.Count > 0) {
                levelSpawn[lv] = list;
            }
            else {
                Helper.LogWarning("No spawn data for level: " + lv);
            }
        }
    }

    /// <summary>
    /// One file per map, named after it; the wave column groups its rows.
    /// </summary>
    static void LoadEndlessSpawn() {
        foreach (MapTypes map in Helper.GetEnumValues<MapTypes>()) {
            Dictionary<int, List<Dictionary<string, object>>> waveRows = new Dictionary<int, List<Dictionary<string, object>>>();
            foreach (Dictionary<string, object> row in CSVReader.Read(Settings.endlessSpawnPath + map)) {
                int wave;
                if (!row.TryGetInt(waveColumn, out wave)) {
                    Helper.LogWarning("Endless spawn row without wave for map: " + map);
                    continue;
                }
                if (!waveRows.ContainsKey(wave)) {
                    waveRows.Add(wave, new List<Dictionary<string, object>>());
                }
                waveRows[wave].Add(row);
            }

            Dictionary<int, List<SpawnData>> waves = new Dictionary<int, List<SpawnData>>();
            foreach (KeyValuePair<int, List<Dictionary<string, object>>> wave in waveRows) {
                List<SpawnData> list = ReadSpawnList(wave.Value);
                if (list.Count > 0) {
                    waves.Add(wave.Key, list);
                }
            }
            if (waves.Count > 0) {
                endlessLevelSpawn[map] = waves;
            }
            else {
                Helper.LogWarning("No endless spawn data for map: " + map);
            }
        }
    }

    /// <summary>
    /// time is the seconds to wait before the enemy comes (GameManager.SpawnEnemies),
    /// protectionTime the seconds it can't be hit after, dropAmount the diamonds it drops.
    /// </summary>
    static List<SpawnData> ReadSpawnList(List<Dictionary<string, object>> rows) {
        List<SpawnData> list = new List<SpawnData>();
        foreach (Dictionary<string, object> row in rows) {
            SpawnData data = new SpawnData();
            if (!row.TryGetEnum(GameDataTypes.name.ToString(), out data.enemyType)) {
                Helper.LogWarning("Unknown enemy in spawn list: " + row.TryGetString(GameDataTypes.name.ToString(), string.Empty));
                continue;
            }
            data.time = row.TryGetDouble(GameDataTypes.time.ToString(), 0f);
            data.protectionTime = row.TryGetDouble(protectionTimeColumn, 0f);
            data.dropAmount = row.TryGetInt(dropAmountColumn, 0);
            list.Add(data);
        }
        return list;
    }
}
