/*
 * Holds the game's fixed configuration as static fields and offers a few lookup methods over it.
 * The fields cover debug switches that force levels, units, towers, skills and boosts, resource
 * and data paths, world coordinates, and balance tables for energy, boosts, drops, special levels
 * and the store. The methods take an object kind plus an integer type and return per-type data:
 * projectile spawn offsets, speeds and curve factors, melee effect kinds, damage-effect positions,
 * two-colour palettes and heal colours. Each method falls back to a default for types it does not
 * list. Several fields are computed from fields declared above them, so the order of the
 * declarations matters.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Settings {

    /// <summary>
    /// Unlike every other field here, isEditor is not readonly, so it is the only value other code
    /// can change at run time.
    /// </summary>
    public static  bool   isEditor = false;
    public static readonly  bool   debug = false;

    public static readonly  bool   forceLevel               = false;
    public static readonly  int    forceLevelNum            = 1; 
    public static readonly  bool   unlockAllEndlessLevels   = false; 
    public static readonly  bool   playerInvulnerable       = true; 
    public static readonly  bool   showAlreadyUnlockedWindows = false; 
    public static readonly  bool   alwaysAllowBossLevel       = false; 
    public static readonly  bool   forceUnit                = false;
    /// <summary>
    /// These lists store enum values cast to int, as the lookup methods below also expect.
    /// Duplicates are allowed: golem appears twice, which gives four entries to match the unit
    /// count in selectableAmounts.
    /// </summary>
    public static readonly  List<int> forceUnitSelected     = new List<int> {
        (int)UnitTypes.bomber,
        (int)UnitTypes.golem,
        (int)UnitTypes.berserk,
        (int)UnitTypes.golem } ;
    public static readonly  bool   forceTower               = false; 
    /// <summary>
    /// Two entries, matching the tower count in selectableAmounts. The skill list below likewise
    /// holds two, matching the skill count.
    /// </summary>
    public static readonly  List<int> forceTowerSelected    = new List<int> {
        (int)TowerTypes.fire,
        (int)TowerTypes.frost} ;
    public static readonly  bool   forceSkill               = false; 
    public static readonly  List<int> forceSkillSelected    = new List<int> {
        (int)SkillTypes.callOfTheKnights,
        (int)SkillTypes.meteorStrike } ;
    public static readonly  bool   forceBoost               = false; 
    public static readonly  bool   unlimitedBoost           = false; 
    /// <summary>
    /// Five boost entries, which equals maxBoostAmount below.
    /// </summary>
    public static readonly  List<int> forceBoostSelected    = new List<int> {
        (int)BoostTypes.playerHp,
        (int)BoostTypes.playerDamage1,
        (int)BoostTypes.playerDamage2,
        (int)BoostTypes.unitSpeed,
        (int)BoostTypes.enemyHp2} ;
    public static readonly  int    maxUpgradeLevel          = 10;
    public static readonly  int    endlessPerSecScore       = 10;
    public static readonly  int    endlessKillScore         = 15;
    public static readonly  int    maxBoostAmount           = 5;
    public static readonly  int    boostUnlockLevel         = 3;
    public static readonly  int    boostStartAmount         = 3;
    public static readonly  bool   allowCheats              = false;

    /// <summary>
    /// dataPath must stay above the paths built from it. Static field initializers run in textual
    /// order, so moving it below them would make each concatenation see null and yield only its
    /// suffix.
    /// </summary>
    public static readonly  string dataPath                 = "Data/";
    public static readonly  string textTranslationFile      = dataPath + "Text_Translation";
    public static readonly  string enemyFile                = dataPath + "EnemyData";
    public static readonly  string enemyFileSpecific        = dataPath + "SpecialData";
    public static readonly  string unitFile                 = dataPath + "UnitData";
    public static readonly  string towerFile                = dataPath + "TowerData";
    public static readonly  string skillFile                = dataPath + "SkillData";
    /// <summary>
    /// The three folder paths end in a slash so that a file name can be appended directly.
    /// </summary>
    public static readonly  string upgradeDataPath          = dataPath + "AllTypes/";
    public static readonly  string levelSpawnPath           = dataPath + "SpawnFiles/Levels/";
    public static readonly  string endlessSpawnPath         = dataPath + "SpawnFiles/Endless/";
    /// <summary>
    /// Entries ending in a slash are folders that take a type name appended. The player entry is
    /// already a full path. The background entry holds the format item {0} twice, so a single
    /// string.Format argument fills both the folder and the file name.
    /// </summary>
    public static readonly  Dictionary<ObjectKinds, string> resourcePaths = new Dictionary<ObjectKinds, string> {
        { ObjectKinds.player, "Player/Player" },
        { ObjectKinds.unit, "Npc/Unit/" },
        { ObjectKinds.enemy, "Npc/Enemy/" },
        { ObjectKinds.tower, "Npc/Tower/" },
        { ObjectKinds.skill, "Skill/" },
        { ObjectKinds.collectable, "Collectable/" },
        { ObjectKinds.projectile, "Projectile/" },
        { ObjectKinds.damageEffect, "DamageEffect/" },
        { ObjectKinds.afflictionEffect, "AfflictionEffect/" },
        { ObjectKinds.background, "Background/Background{0}/Background{0}" },
    };
    public static readonly  string gameIDiOS                = "YOUR_IOS_GAME_ID";
    public static readonly  string gameIDAndroid           = "YOUR_ANDROID_GAME_ID";
    public static readonly  string fullVersionItemID        = "fullversion01";
    public static readonly  int    fullVersionLevelLock     = 30;
    public static readonly  string fullVersionUnlocalizedPrice = "3,99 EUR";
    public static readonly  string urlSupport               = "https://game-support.example/support";
    public static readonly  string urlPrivacy               = "https://game-support.example/privacy";

    public static readonly  float  defaultAspectRatio       = 1.775f; //16:9
    public static readonly  Vector3 defaultCameraPos        = new Vector3(-1.5f, 1.95f, -570f);
    public static readonly  Vector3 scenePosition           = new Vector3(-1f, 1.95f, 0f);
    public static readonly  Vector3 playerBasePos           = new Vector3(-0.9f, -0.15f, 0f);
    public static readonly  Vector3 enemyBasePos            = new Vector3(50.55f, 1.52f, 0f);
    public static readonly  Vector3 playerStartPos          = new Vector3(-9.4f, 0.4f, 0f);
    /// <summary>
    /// Derived from the base positions declared above, so those must stay first. Traced: unit start
    /// x = -0.9 - 6.6 = -7.5, enemy start x = 50.55 + 3 = 53.55, player walk limit = 50.55 - 1.9 =
    /// 48.65, unit walk limit = 49.55, enemy walk limit = -0.9 - 4 = -4.9.
    /// </summary>
    public static readonly  Vector3 unitStartPos            = new Vector3(playerBasePos.x - 6.6f, 0f, 0f);
    public static readonly  Vector3 enemyStartPos           = new Vector3(enemyBasePos.x + 3f, 0f, 0f);
    public static readonly  float  playerWalkLimit          = enemyBasePos.x - 1.9f;
    public static readonly  float  unitWalkLimit            = enemyBasePos.x - 1f;
    public static readonly  float  enemyWalkLimit           = playerBasePos.x - 4f;
    public static readonly int     posOffsetAmount          = 8;
    public static readonly int     layerOrderOffsetAmount   = 9;
    public static readonly float   posOffsetMultiplier      = 0.1f;
    public static readonly  int    playerSortingOrder       = 5000;
    public static readonly float   towerYPos                = 0.5f;
    public static readonly float   towerWidth               = 3.7f;
    public static readonly  float  playerCollectRange       = 0.9f;
    public static readonly  float  playerMeleeRange         = 1.6f;
    public static readonly  float  playerRangeSpeedMultiplier = 2f;
    public static readonly  float  playerIdleTurnTime       = 0.1f;
    public static readonly  float  strengthScale            = 1.1f;
    public static readonly  int    spreadFireBoltAmount     = 10;
    /// <summary>
    /// Also derived from the two base positions: x = -0.9 - 5 = -5.9 and y = 50.55 - 5 = 45.55.
    /// Here the vector packs a lower and an upper bound on the x axis, not a point.
    /// </summary>
    public static readonly  Vector2 blackHolePosLimit       = new Vector2(playerBasePos.x - 5f, enemyBasePos.x - 5f);
    public static readonly  float   forceOfWrathAttackRange = 2.5f;
    public static readonly  float   blackHoleAttackRange    = 3f;
    public static readonly  float   callOfTheKnightsAttackRange = 2.5f;
    public static readonly  float   meteorStrikeAttackRange = 5f;

    /////////// COLLECTABLE OBJECTS ///////////
    public static readonly  Dictionary<CollectableTypes, int> defaultDropChance = new Dictionary<CollectableTypes, int> {
        {CollectableTypes.gold, 20},
    } ;
    /// <summary>
    /// Only gold has an entry in this table and in the drop-chance table above, and only diamond in
    /// dropSizeAmount. Reading any other type through the Dictionary indexer throws
    /// KeyNotFoundException, so lookups for other types need ContainsKey or TryGetValue.
    /// </summary>
    public static readonly  Dictionary<CollectableTypes, int> maxDropAmount = new Dictionary<CollectableTypes, int> {
        {CollectableTypes.gold, 5},
    } ;
    public static readonly  Dictionary<CollectableTypes, int[]> dropSizeAmount = new Dictionary<CollectableTypes, int[]> {
        {CollectableTypes.diamond, new int[] { 3, 2, 1 }}
    } ;
    /////////// ENERGY ///////////
    public static readonly  float[] energyRefreshSeconds    = { 0.17f, 0.21f, 0.265f, 0.31f, 0.35f, 0.38f };
    /// <summary>
    /// The refresh and limit arrays have six entries each, while the cost array has five. Each cost
    /// equals the limit at the same index, for example cost[3] = limit[3] = 150.
    /// </summary>
    public static readonly  int[]  energyLimit              = { 25, 50, 75, 150, 300, 500 } ;
    public static readonly  int[]  energyUpgradeCost        = { 25, 50, 75, 150, 300 };
    /////////// BOOSTS ///////////
    public static readonly  Dictionary<BoostTypes, int> boostAmounts = new Dictionary<BoostTypes, int> {
        {BoostTypes.playerHp, 100},
        {BoostTypes.playerDamage1, 25},
        {BoostTypes.playerDamage2, 35},
        {BoostTypes.unitCost, 10},
        {BoostTypes.unitSpeed, 20},
        {BoostTypes.unitDamage, 15},
        {BoostTypes.unitRefresh, 20},
        {BoostTypes.towerCost, 25},
        {BoostTypes.skillRefresh, 20},
        {BoostTypes.mine1, 10},
        {BoostTypes.mine2, 20},
        {BoostTypes.dropDiamond, 100},
        {BoostTypes.dropGold, 100},
        {BoostTypes.enemyHp1, 15},
        {BoostTypes.enemyHp2, 25},
    };

    /////////// NPCs ///////////
    public static readonly  Dictionary<ObjectKinds, int> selectableAmounts = new Dictionary<ObjectKinds, int> {
        {ObjectKinds.unit, 4},
        {ObjectKinds.tower, 2},
        {ObjectKinds.skill, 2},
    } ;


    /// <summary>
    /// Together these give 8 × 10 = 80 levels.
    /// </summary>
    public static readonly  int worldsAmount                = 8;
    public static readonly  int levelsPerWorld              = 10;
    /// <summary>
    /// Two-element pair read by name as a minimum and a maximum in seconds.
    /// </summary>
    public static readonly  int[] ambientSoundMinMaxSec     = new int[] { 30, 90 } ;
    public static readonly  int prespawntime                = 15;
    /// <summary>
    /// The keys run 5, 15, … 75, one per block of levelsPerWorld numbers, for eight entries in all,
    /// the same as worldsAmount. Any level number not used as a key has no special rule here.
    /// </summary>
    public static readonly  Dictionary<int, SpecialLevelTypes> specialLevels = new Dictionary<int, SpecialLevelTypes> {
        { 5, SpecialLevelTypes.fixedMineAmount },
        { 15, SpecialLevelTypes.onlyFarmer },
        { 25, SpecialLevelTypes.noSkills },
        { 35, SpecialLevelTypes.playerLowHp },
        { 45, SpecialLevelTypes.randomUnits },
        { 55, SpecialLevelTypes.playerOnlyMelee },
        { 65, SpecialLevelTypes.onlyTower },
        { 75, SpecialLevelTypes.only15Horseman }
    } ;

    public static readonly  MapTypes tutorialMapType        = MapTypes.hell;
    public static readonly  List<EnemyTypes> enemiesTutorial= new List<EnemyTypes> {
        EnemyTypes.zombie,
        EnemyTypes.zombieFighter,
        EnemyTypes.zombieWarrior,
        EnemyTypes.zombieCrawler,
        EnemyTypes.zombieMini,
        EnemyTypes.zombieSpear,
        EnemyTypes.pigmanWarrior,
        EnemyTypes.zombieCrossbow,
        EnemyTypes.endermanSlingshot,
        EnemyTypes.zombieKnight,
        EnemyTypes.ogre,
        EnemyTypes.wolf,
        EnemyTypes.skeletonFighter,
        EnemyTypes.pigman,
        EnemyTypes.pigmanGiant,
        EnemyTypes.nativeGiant,
        EnemyTypes.spider,
    } ;

    /// <summary>
    /// Eight bosses, one per world by count, each named after a map like the tutorial's map type.
    /// </summary>
    public static readonly  List<EnemyTypes> bossList       = new List<EnemyTypes> {
        EnemyTypes.desertBoss,
        EnemyTypes.endermanBoss,
        EnemyTypes.forestBoss,
        EnemyTypes.heavenBoss,
        EnemyTypes.hellBoss,
        EnemyTypes.islandBoss,
        EnemyTypes.snowBoss,
        EnemyTypes.tropicalBoss,
    } ;

    /////////// STORE ///////////
    public static readonly  Dictionary<CurrencyTypes, double> currencyPrices = new Dictionary<CurrencyTypes, double> {
        { CurrencyTypes.diamond1, 0.99 },
        { CurrencyTypes.diamond2, 3.99 },
        { CurrencyTypes.diamond3, 4.99 },
    } ;
    /// <summary>
    /// Paired with currencyPrices by key, so adding a currency type means adding it to both tables.
    /// </summary>
    public static readonly  Dictionary<CurrencyTypes, int> currencyAmounts = new Dictionary<CurrencyTypes, int> {
        { CurrencyTypes.diamond1, 10000 },
        { CurrencyTypes.diamond2, 50000 },
        { CurrencyTypes.diamond3, 100000 },
    } ;

    /// <summary>
    /// Returns a fixed offset for the projectile's spawn point by kind and type. The player has one
    /// offset for all types, and towers use a fire-specific offset with a default for all other
    /// tower types. Units and enemies only get an offset when their type is listed; any other unit
    /// or enemy type, and any other kind, returns the zero vector built at the start.
    /// </summary>
    public static Vector2 ProjectileSpawnPos(ObjectKinds kind, int type) {
        Vector2 result = new Vector2();
        switch(kind) {
            case ObjectKinds.player: 
                result = new Vector2(1.25f, -0.03f);
                break;
            case ObjectKinds.unit: 
                // type is compared with enum values cast to int, so callers pass the raw integer
                // of the kind's own enum.
                switch(type) {
                    case (int)UnitTypes.axethrower: 
                        result = new Vector2(1f, 0.6f);
                        break;
                    case (int)UnitTypes.catapult: 
                        result = new Vector2(0.95f, 0.1f);
                        break;
                    case (int)UnitTypes.spearman: 
                        result = new Vector2(-0.43f, 0.78f);
                        break;
                    case (int)UnitTypes.farmer: 
                        result = new Vector2(-0.9f, 2.9f);
                        break;
                }
                break;
            case ObjectKinds.tower: 
                switch(type) {
                    case (int)TowerTypes.fire: 
                        result = new Vector2(2.45f, 1.65f);
                        break;
                    default: 
                        result = new Vector2(2f, 2.5f);
                        break;
                }
                break;
            case ObjectKinds.enemy: 
                // Every enemy offset here has a negative x, while the player and tower offsets are
                // positive. Several enemy types share one offset through fall-through case labels.
                switch(type) {
                    case (int)EnemyTypes.husk: 
                        result = new Vector2(-1f, -0.21f);
                        break;
                    case (int)EnemyTypes.nativeArcher: 
                    case (int)EnemyTypes.pigmanArcher: 
                        result = new Vector2(-0.74f, 0.6f);
                        break;
                    case (int)EnemyTypes.pirate: 
                        result = new Vector2(-1.52f, 0.27f);
                        break;
                    case (int)EnemyTypes.pigman: 
                        result = new Vector2(-2.33f, 0.58f);
                        break;
                    case (int)EnemyTypes.skeleton: 
                        result = new Vector2(-2.44f, 0.924f);
                        break;
                    case (int)EnemyTypes.nativeShaman: 
                        result = new Vector2(-1.57f, 0.24f);
                        break;
                    case (int)EnemyTypes.zombieCrossbow: 
                        result = new Vector2(-1.78f, 0.28f);
                        break;
                    case (int)EnemyTypes.skeletonKnight: 
                        result = new Vector2(-1.2f, 0.8f);
                        break;
                    case (int)EnemyTypes.skeletonKing: 
                        result = new Vector2(-1.4f, 1.1f);
                        break;
                    case (int)EnemyTypes.crab: 
                    case (int)EnemyTypes.crabLeader: 
                    case (int)EnemyTypes.pharaoh: 
                    case (int)EnemyTypes.scorpion: 
                    case (int)EnemyTypes.scorpionLeader: 
                    case (int)EnemyTypes.skeletonArcher: 
                    case (int)EnemyTypes.skeletonBone: 
                        result = new Vector2(-0.52f, 0.4f);
                        break;
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Takes the raw int of a ProjectileTypes value and starts from 18, the speed of any type not
    /// listed. Arrow, bomb and chunk lower it to 16, and axe lowers it to 14.
    /// </summary>
    public static int ProjectileSpeed(int type) {
        int speed = 18;
        switch(type) {
            case (int)ProjectileTypes.arrow: 
            case (int)ProjectileTypes.bomb: 
            case (int)ProjectileTypes.chunk: 
                speed = 16;
                break;
            case (int)ProjectileTypes.axe: 
                speed = 14;
                break;
        }
        return speed;
    }

    /// <summary>
    /// Unlike ProjectileSpeed, this takes the enum itself. Unlisted types keep a factor of 0; the
    /// rest run from 0.07 for crossbow bolt, axe, bullet and pebble up to 0.9 for chunk.
    /// </summary>
    public static float ProjectileCurveFactor(ProjectileTypes type) {
        float factor = 0;
        switch(type) {
            case ProjectileTypes.playerBolt: 
                factor = 0.15f;
                break;
            case ProjectileTypes.crossbowBolt: 
            case ProjectileTypes.axe: 
            case ProjectileTypes.bullet: 
            case ProjectileTypes.pebble: 
                factor = 0.07f;
                break;
            case ProjectileTypes.arrow: 
            case ProjectileTypes.bomb: 
                factor = 0.6f;
                break;
            case ProjectileTypes.chunk: 
                factor = 0.9f;
                break;
        }
        return factor;
    }

    /// <summary>
    /// Starts from meleeThrust, which is what tower and any other unlisted kind get. The player
    /// always gets meleeSwingDown. Enemies and units are resolved by type below.
    /// </summary>
    public static EffectTypes MeleeEffectType(ObjectKinds kind, int type) {
        EffectTypes effect = EffectTypes.meleeThrust;
        switch(kind) {
            case ObjectKinds.player:
                effect = EffectTypes.meleeSwingDown;
                break;
            case ObjectKinds.enemy:
                // In C# the position of the default label does not matter. The explicit cases
                // after it, such as the bosses and skeletons, are still matched first, and default
                // only handles enemy types named in no case label.
                switch((EnemyTypes) type) {
                    case EnemyTypes.skeletonKnight:
                    case EnemyTypes.nativeKnight:
                    case EnemyTypes.pirate:
                    case EnemyTypes.bat:
                    case EnemyTypes.python:
                    case EnemyTypes.endermanBoss:
                    case EnemyTypes.forestBoss:
                        effect = EffectTypes.meleeThrust;
                        break;
                    case EnemyTypes.ogre:
                        effect = EffectTypes.meleeThrustSwing;
                        break;
                    default:
                        // Picks the effect from substrings of the enum name. The first list is
                        // tested before Berserk, so a name containing both a first-list word and
                        // Berserk gets meleeSwingDown. A name that matches nothing keeps
                        // meleeThrust.
                        string n = ((EnemyTypes) type).ToString();
                        if(n.Contains("Knight", true)||
                                n.Contains("King", true)||
                                n.Contains("Axe", true)||
                                n.Contains("Fighter", true)||
                                n.Contains("Sword", true)||
                                n.Contains("Warrior", true)||
                                n.Contains("Elemental", true)||
                                n.Contains("Golem", true)||
                                n.Contains("Cudgel", true)) {
                            effect = EffectTypes.meleeSwingDown;
                        } else if(n.Contains("Berserk", true)) {
                            effect = EffectTypes.meleeSwingDownDouble;
                        }
                        break;
                    case EnemyTypes.desertBoss:
                    case EnemyTypes.hellBoss:
                    case EnemyTypes.islandBoss:
                    case EnemyTypes.snowBoss:
                    case EnemyTypes.tropicalBoss:
                    case EnemyTypes.heavenBoss:
                    case EnemyTypes.skeleton:
                    case EnemyTypes.skeletonBone:
                    case EnemyTypes.pirateCaptain:
                    case EnemyTypes.pharaoh:
                    case EnemyTypes.angelShaman:
                        effect = EffectTypes.meleeSwingDown;
                        break;
                }
                break;
            case ObjectKinds.unit:
                // The bomber case, like any unit type not listed, leaves the starting meleeThrust
                // in place.
                switch((UnitTypes)type) {
                    case UnitTypes.berserk:
                        effect = EffectTypes.meleeSwingDownDouble;
                        break;
                    case UnitTypes.golem:
                    case UnitTypes.swordman:
                    case UnitTypes.warrior:
                        effect = EffectTypes.meleeSwingDown;
                        break;
                    case UnitTypes.bomber:
                        break;
                }
                break;
        }
        return effect;
    }

    /// <summary>
    /// Computes where a hit effect appears on the target's collider. The starting point is the
    /// collider centre raised by a quarter of its height. Death, chunk and bomb return early near
    /// the collider's bottom edge. Melee types shift the point by posDiff, whose x is multiplied by
    /// the attacker's horizontal direction, and then move it toward the attacker.
    /// </summary>
    public static Vector2 DamageEffectSpawnPos(EffectTypes type, BoxCollider2D collider, Vector2 attackerMoveDirection, Vector2 attackerPos = new Vector2()) {
        Vector2 pos = new Vector2(collider.bounds.center.x, collider.bounds.center.y + collider.size.y*0.25f);
        bool useAttackerPos = false;
        Vector2 posDiff = Vector2.zero;
        switch(type) {
            case EffectTypes.death:
                // These early returns ignore attackerPos and the attacker's direction completely.
                return new Vector2(collider.bounds.center.x, collider.bounds.min.y + 1f);
            case EffectTypes.meleeSwingDown:
                posDiff = new Vector2(-0.4f, collider.size.y*0.1f);
                useAttackerPos = true;
                break;
            case EffectTypes.meleeSwingDownDouble:
                posDiff = new Vector2(-0.7f, collider.size.y*0.1f);
                useAttackerPos = true;
                break;
            case EffectTypes.meleeSwingUp:
                posDiff = new Vector2(-0.6f, collider.size.y*0.2f);
                useAttackerPos = true;
                break;
            case EffectTypes.meleeThrust:
                posDiff = new Vector2(0.2f, -collider.size.y*0.2f);
                useAttackerPos = true;
                break;
            case EffectTypes.meleeThrustSwing:
                posDiff = new Vector2(-0.1f, -collider.size.y*0.3f);
                useAttackerPos = true;
                break;
            case EffectTypes.ranged:
            case EffectTypes.magic:
            case EffectTypes.ice:
            case EffectTypes.water:
                // On the player base, ranged and elemental hits appear at attackerPos itself. That
                // is the zero vector when the caller omits the argument. On any other collider
                // they blend like melee hits, with a fixed offset.
                if(collider == PlayerBase.GetCollider()) {
                    return new Vector2(attackerPos.x, attackerPos.y);
                } else {
                    useAttackerPos = true;
                    posDiff = new Vector2(-0.5f, -0.3f);
                }
                break;
            case EffectTypes.chunk:
            case EffectTypes.bomb:
                return new Vector2(collider.bounds.center.x, collider.bounds.min.y + 0.1f);
        }
        // Only posDiff.x follows the attacker's direction; the y shift is the same either way.
        // Types not handled above keep a zero posDiff, so they return the raised centre point
        // unchanged.
        pos = new Vector2(pos.x + posDiff.x * attackerMoveDirection.x, pos.y + posDiff.y);
        // attackerPos equal to zero, which is also the parameter's default, counts as "no
        // attacker". An attacker standing exactly at the origin therefore also skips the blending.
        if(useAttackerPos && attackerPos != Vector2.zero) {
            if(collider == PlayerBase.GetCollider())
                pos = new Vector2(pos.x, pos.y - collider.size.y*0.3f);
            // Takes the midpoint between the shifted point and the attacker, clamped to the
            // collider bounds shrunk by 0.1 on each side. Example: a collider centred at (10,1)
            // with size and bounds extent (2,2), meleeSwingDown, direction (1,0) and attacker at
            // (8,1). The point goes (10,1.5) → (9.6,1.7). The midpoint is (8.8,1.35), which clamps
            // to (9.1,1.35).
            float y = Mathf.Clamp((pos.y + attackerPos.y) / 2, collider.bounds.min.y + 0.1f, collider.bounds.max.y - 0.1f);
            float x = Mathf.Clamp((pos.x + attackerPos.x) / 2, collider.bounds.min.x + 0.1f, collider.bounds.max.x - 0.1f);
            return new Vector2(x, y);
        }
        return pos;
    }

    /// <summary>
    /// Chooses a string of two comma-separated hex values by kind and type, then converts each
    /// value with Helper.HexToColor. Kinds and types that are not listed, including enemy names
    /// that match no substring below, keep the initial string.
    /// </summary>
    public static Color[] GetCommonColor(ObjectKinds kind, int type) {
        string dstr = "963e9a,431945";
        switch(kind) {
            case ObjectKinds.player:
                dstr = "009393,f2d495";
                break;
            case ObjectKinds.unit:
                switch((UnitTypes)type) {
                    case UnitTypes.archer:
                        dstr = "82878C,006464";
                        break;
                    case UnitTypes.axethrower:
                        dstr = "878287,006464";
                        break;
                    case UnitTypes.berserk:
                        dstr = "462323,007878";
                        break;
                    case UnitTypes.bomber:
                        dstr = "789196,006969";
                        break;
                    case UnitTypes.catapult:
                        dstr = "878287,CD7841";
                        break;
                    case UnitTypes.farmer:
                        dstr = "F0BE7D,006464";
                        break;
                    case UnitTypes.golem:
                        dstr = "737D82,C8E1C3";
                        break;
                    case UnitTypes.horseman:
                        dstr = "73A5AA,006464";
                        break;
                    case UnitTypes.shieldholder:
                        dstr = "F0BE7D,B44B23";
                        break;
                    case UnitTypes.spearman:
                        dstr = "878287,006464";
                        break;
                    case UnitTypes.swordman:
                    case UnitTypes.warrior:
                        dstr = "82878C,8C787D";
                        break;
                }
                break;
            case ObjectKinds.tower:
                dstr = "a88681, 8f7998";
                break;
            case ObjectKinds.enemy:
                // Explicit enemy cases run before the name matching in default. This is why
                // snowWolf and anubisWolf get their own colours instead of the wolf match.
                switch((EnemyTypes)type) {
                    case EnemyTypes.bat:
                        dstr = "504f84,9d4d2a";
                        break;
                    case EnemyTypes.python:
                        dstr = "295666,4c93a5";
                        break;
                    case EnemyTypes.snowGolem:
                    case EnemyTypes.snowGolemLeader:
                    case EnemyTypes.snowWolf:
                    case EnemyTypes.snowZombie:
                    case EnemyTypes.snowBoss:
                        dstr = "9eb9c0,93645c";
                        break;

                    case EnemyTypes.desertBoss:
                        dstr = "a1684d,d6ba68";
                        break;
                    case EnemyTypes.forestBoss:
                        dstr = "914c22,a6be00";
                        break;
                    case EnemyTypes.heavenBoss:
                        dstr = "996a61,f8e07f";
                        break;
                    case EnemyTypes.hellBoss:
                        dstr = "cd2f00,fdd23e";
                        break;
                    case EnemyTypes.iceElemental:
                    case EnemyTypes.iceElementalLeader:
                    case EnemyTypes.islandBoss:
                    case EnemyTypes.waterElemental:
                        dstr = "22a7a1,a2765e";
                        break;
                    case EnemyTypes.endermanBoss:
                        dstr = "963e9a,431945";
                        break;
                    case EnemyTypes.ogre:
                    case EnemyTypes.tropicalBoss:
                        dstr = "abbb3c,aa815f";
                        break;

                    case EnemyTypes.creeper:
                        dstr = "839339,426e39";
                        break;
                    case EnemyTypes.scorpion:
                    case EnemyTypes.scorpionLeader:
                    case EnemyTypes.spider:
                    case EnemyTypes.spiderMini:
                        dstr = "a13e1c,654464";
                        break;
                    case EnemyTypes.crab:
                    case EnemyTypes.crabLeader:
                        dstr = "a13e1c,a28b75";
                        break;
                    case EnemyTypes.pharaoh:
                    case EnemyTypes.sandGolem:
                        dstr = "e1d992,f4b121";
                        break;
                    case EnemyTypes.anubisWolf:
                        dstr = "7d4c51,fcce2e";
                        break;
                    case EnemyTypes.husk:
                        dstr = "b1a59c,7a4a2c";
                        break;
                    default:
                        // This branch uses Helper.GetNameFromEnum instead of ToString. The name
                        // checks are tried in order and the first one that matches wins, so a name
                        // containing both "skeleton" and "zombie" takes the first colour.
                        string s = Helper.GetNameFromEnum(kind, type);
                        if(s.Contains("native", true) ||
                            s.Contains("skeleton", true) ||
                            s.Contains("mummy", true) ||
                            s.Contains("wolf", true)) {
                            dstr = "fff2ac,a38a7f";
                        }
                        else if(s.Contains("zombie", true)) {
                            dstr = "557837,006464";
                        }
                        else if(s.Contains("angel", true)) {
                            dstr = "b7fcde,98685b";
                        }
                        else if(s.Contains("enderman", true)) {
                            dstr = "963e9a,431945";
                        }
                        else if(s.Contains("pigman", true)) {
                            dstr = "e186bf,c28742";
                        }
                        else if(s.Contains("pirate", true)) {
                            dstr = "f3c581,be3e24";
                        }
                        break;
                }
                break;
        }
        // The returned array always has two elements. If the string does not split into at least
        // two parts, both entries remain default(Color), all components zero, and a warning is
        // logged only when debug is set.
        string[] s1 = dstr.Split(",".ToCharArray());
        Color[] colors = new Color[2];
        if(s1.Length > 1) {
            colors[0] = Helper.HexToColor(s1[0]);
            colors[1] = Helper.HexToColor(s1[1]);
        } else if(debug) {
            Helper.LogWarning("No common Color for: " + Helper.GetNameFromEnum(kind, type) + ", color:" + s1);
        }
        return colors;
    }

    /// <summary>
    /// Returns an eight-digit hex string for the four shaman types. Any other enemy type gets the
    /// first literal. The colour is returned as a string, so the caller does the parsing.
    /// </summary>
    public static string EnemyHealEffectColor(EnemyTypes type) {
        string s = "FF52B08D";
        switch(type) {
        case EnemyTypes.pigmanShaman:
            s = "118BFF6A";
            break;
        case EnemyTypes.nativeShaman:
            s = "F9FD5D4D";
            break;
        case EnemyTypes.angelShaman:
            s = "FFFFFF4D";
            break;
        case EnemyTypes.endermanShaman:
            s = "FF4CFF2D";
            break;
        }
        return s;
    }
    /// <summary>
    /// Same shaman mapping as EnemyHealEffectColor but for the icon, with its own fallback string
    /// for any other enemy type.
    /// </summary>
    public static string EnemyHealIconColor(EnemyTypes type) {
        string s = "FFFFFFFF";
        switch(type) {
        case EnemyTypes.pigmanShaman:
            s = "A2FFFFFF";
            break;
        case EnemyTypes.nativeShaman:
            s = "D5FF00DA";
            break;
        case EnemyTypes.angelShaman:
            s = "FFFF00AB";
            break;
        case EnemyTypes.endermanShaman:
            s = "E0BAFFFF";
            break;
        }
        return s;
    }
}
