/// <summary>
/// Names the fixed sets of choices the game branches on: enemy kinds, stat keys, scenes, level
/// states and results, maps, audio cues, object categories, projectiles, save sections, skills,
/// challenge rules, speeds, text keys, towers and units. Each enum uses default int numbering, so
/// members count 0, 1, 2 in written order, and an unassigned field holds the first member.
/// Inserting or reordering members shifts every later number wherever a value is stored or compared
/// as an int. EnemyTypes groups kinds by family and lists the boss kinds last.
/// </summary>
public enum EnemyTypes {
	zombie, zombieAngry, zombieCrawler, zombieCrossbow, zombieCudgel, zombieFighter, zombieFork, 
	zombieGiant, zombieGiantShield, zombieHeadless, zombieKnight, zombieMini, zombieOpenBrain, 
	zombieShield, zombieSpear, zombieSword, zombieTorch, zombieWarrior, skeleton, skeletonBone, 
	skeletonArcher, skeletonDamaged, skeletonFighter, skeletonGiant, skeletonHammer, skeletonKing, 
	skeletonKnight, skeletonShield, skeletonSlingshot, skeletonSpear, skeletonSword, skeletonTorch, 
	skeletonWarrior, spider, spiderMini, angel, angelArcher, angelAxe, angelBerserk, angelFighter, 
	angelGiant, angelShield, angelKing, angelKnight, angelShaman, angelSlingshot, angelSpear, 
	angelSword, angelTorch, angelWarrior, anubisWolf, husk, mummy, mummyArcher, mummyAxe, mummyBerserk, 
	mummyCrawler, mummyFighter, mummyKnight, mummyShield, mummySpear, mummySword, mummyTorch, 
	mummyWarrior, pharaoh, sandGolem, scorpion, scorpionLeader, wolf, native, nativeArcher, nativeAxe, 
	nativeBerserk, nativeFighter, nativeGiant, nativeKing, nativeKnight, nativeShaman, nativeShield, 
	nativeSlingshot, nativeSpear, nativeSword, nativeTorch, nativeWarrior, pigman, pigmanArcher, 
	pigmanAxe, pigmanBerserk, pigmanFighter, pigmanGiant, pigmanKing, pigmanKnight, pigmanShaman, 
	pigmanShield, pigmanSlingshot, pigmanSpear, pigmanSword, pigmanTorch, pigmanWarrior, pirate, 
	pirateArcher, pirateAxe, pirateBerserk, pirateCaptain, pirateCrawler, pirateKnight, piratePistole, 
	piratesFighter, pirateShield, pirateSword, pirateTorch, pirateWarrior, crab, crabLeader, creeper, 
	waterElemental, enderman, endermanArcher, endermanAxe, endermanBerserk, endermanFighter, endermanGiant, 
	endermanKing, endermanKnight, endermanShaman, endermanShield, endermanSlingshot, endermanSpear, 
	endermanSword, endermanTorch, endermanWarrior, iceElemental, iceElementalLeader, snowGolem, 
	snowGolemLeader, snowWolf, snowZombie, bat, ogre, python, desertBoss, endermanBoss, forestBoss, heavenBoss, 
	hellBoss, islandBoss, snowBoss, tropicalBoss
}

/// <summary>
/// hp is 0, so an unset GameDataTypes field reads as hp; the enum holds keys only, with no value or
/// unit attached.
/// </summary>
public enum GameDataTypes {
	hp, dmg, rangedDmg, atkSpeed, atkRange, speed, knockback, effect, effectTime, aeDmg, aeRange, description, 
	cost, refresh, time, spawn, projectile, name, regeneration, duration
}

/// <summary>
/// loader is 0, the default for any GameScenes field.
/// </summary>
public enum GameScenes {
	loader, mainMenu, mapMenu, level
}

/// <summary>
/// start is 0, so a new field begins at start; any ordered comparison such as &gt;= running holds
/// only while this order stays.
/// </summary>
public enum GameStates {
	start, running, finished
}

public enum LevelDataTypes {
	status, victory, defeat
}

/// <summary>
/// none and LevelDataTypes.status are both 0, and victory and defeat are 1 and 2 in both enums, so
/// a cast between them keeps those two matched.
/// </summary>
public enum LevelResults {
	none, victory, defeat
}

/// <summary>
/// normal is 0 and therefore the default level type.
/// </summary>
public enum LevelTypes {
	normal, endless
}

/// <summary>
/// Eight maps, forest = 0 through end = 7; TextTypes repeats these names in the same order but at
/// other numbers.
/// </summary>
public enum MapTypes {
	forest, snow, island, desert, tropical, hell, heaven, end
}

public enum MusicTypes {
	menu, level, victory, defeat
}

/// <summary>
/// none = 0 lets an unset field mean no sound; the other names pair a source (player, unit, tower,
/// enemy) with an event.
/// </summary>
public enum NpcDefaultAudioTypes {
	none, playerRanged, unitMelee, unitRanged, unitDamage, unitDeath, 
	towerRanged, towerDamage, towerDeath, enemyMelee, enemyRanged, enemyDamage, enemyDeath
}

/// <summary>
/// player is 0, so an unset ObjectKinds field reads as player rather than as no kind.
/// </summary>
public enum ObjectKinds {
	player, unit, tower, enemy, 
	skill, collectable, projectile, 
	background, playerBase, enemyBase, damageEffect, afflictionEffect, level, currency, map, audio, 
	upgradeStat, boost
}

/// <summary>
/// none = 0 marks no projectile; the six TowerTypes names recur here at other numbers, e.g. heal is
/// 12 here.
/// </summary>
public enum ProjectileTypes {
	none, playerBolt, playerBoltGlow, crossbowBolt, arrow, axe, bullet, bomb, chunk, 
	pebble, frost, fire, heal, weakness, poison, strength, magic, ice, water
}

/// <summary>
/// Adding sections at the end keeps the numbers of existing ones unchanged.
/// </summary>
public enum SaveDataTypes {
	settings, levels, collectables, units, towers, skills, enemiesKilled, endlessTime
}

/// <summary>
/// Seven skills, forceOfWrath = 0; TextTypes lists spreadFire before forceOfWrath, so skill numbers
/// and text numbers differ.
/// </summary>
public enum SkillTypes {
	forceOfWrath, spreadFire, feelThePower, invulnerable, callOfTheKnights, meteorStrike, blackHole
}

/// <summary>
/// Each challenge rule has a TextTypes key of the same name plus Desc.
/// </summary>
public enum SpecialLevelTypes {
	fixedMineAmount, onlyFarmer, noSkills, playerLowHp, randomUnits, playerOnlyMelee, onlyTower, only15Horseman
}

/// <summary>
/// normal is 0 and the default; player sits beside the three tempo values as its own entry.
/// </summary>
public enum SpeedTypes {
	normal, slow, fast, player
}

/// <summary>
/// Every UnitTypes, TowerTypes, SkillTypes and MapTypes member has a same-named key here, but the
/// numbers differ, e.g. farmer is 1 in UnitTypes and 6 here, so convert by name, not by cast.
/// </summary>
public enum TextTypes {
	player, archer, axethrower, berserk, bomber, catapult, farmer, golem, horseman, shieldholder, 
	spearman, swordman, warrior, frost, fire, heal, weakness, poison, strength, spreadFire, 
	forceOfWrath, meteorStrike, feelThePower, blackHole, callOfTheKnights, invulnerable, 
	spreadFireDesc, forceOfWrathDesc, meteorStrikeDesc, feelThePowerDesc, blackHoleDesc, callOfTheKnightsDesc, invulnerableDesc, 
	settings, settingsWindowTitle, settingsMusic, settingsSfx, settingsOn, settingsOff, settingsCancel, settingsSave, 
	settingsLanguage, settingsEnglish, settingsGerman, 
	pauseWindowTitle, pauseContinue, pauseRetry, pauseHome, 
	upgradeButton, upgradeWindowTitle, upgradeCategoryPlayer, upgradeCategoryUnit, upgradeCategoryTower, upgradeCategorySkill, 
	notEnoughDiamonds, 
	rank, max, 
	bossWindowTitle, bossWindowText, bossWindowNotEnough, bossWindowUnlock, 
	bossSlainTitle, newUpdateComes, 
	currencyWindowTitle, buy, 
	shopBoostTitle, shopBoostsAvailable, shopGetBoostsButton, 
	shopFullVersionTitle, shopFullVersionReason1, shopFullVersionReason2, shopFullVersionReason3, shopFullVersionReason4, 
	shopFullVersionReason5, shopFullVersionButtonPrePrice, fullVersionUnlocked, shopFullVersionRestore, 
	purchaseInProgress, purchaseNotAvailable, purchaseSuccess, purchaseFailed, 
	purchaseRestoreNotAvailable, purchaseRestoreSuccess, purchaseRestoreFailed, 
	fullVersionWindowTitle, endlessWindowTitle, endlessButton, 
	world, locked, unlocked, record, play, 
	forest, snow, island, desert, tropical, hell, heaven, end, 
	unitWindowTitle, towerWindowTitle, skillWindowTitle, 
	boostWindowTitle, boostButtonUse, boostButtonAgain, boostButtonAvailable, boostButtonUnlimited, boostButtonNoBoosts, 
	boostDescSpinning, boostDescWait, 
	playerHpDesc, playerDamage1Desc, playerDamage2Desc, unitCostDesc, unitSpeedDesc, unitDamageDesc, unitRefreshDesc, 
	towerCostDesc, skillRefreshDesc, 
	mine1Desc, mine2Desc, dropDiamondDesc, dropGoldDesc, 
	enemyHp1Desc, enemyHp2Desc, 
	victory, bestScore, defeat, share, next, replay, energyLevel, energyMaxLevel, 
	diamondLevelBonus, diamondCollected, diamondTotal, 
	unlockWindowTitleUnit, unlockWindowTitleTower, unlockWindowTitleSkill, 
	starsExplanationTitle, starsExplanationText, notEnoughStarsTitle, notEnoughStarsText, 
	loading, diamondsExplanationTitle, diamondsExplanationText, 
	tutorial1, tutorial2, tutorial3, tutorial4, tutorial5, tutorial6, 
	upgradeReminderTitle, upgradeReminderText, 
	challengeWindowTitle, challengeButtonAccept, 
	/// <summary>
	/// One Desc key for each SpecialLevelTypes member, in the same order.
	/// </summary>
	fixedMineAmountDesc, onlyFarmerDesc, noSkillsDesc, playerLowHpDesc, randomUnitsDesc, playerOnlyMeleeDesc, onlyTowerDesc, only15HorsemanDesc, 
	infoWindowTitle, infoWindowSupport, infoWindowPrivacy
}

/// <summary>
/// heal is 0 here, 15 in TextTypes and 12 in ProjectileTypes, so these enums line up only by name.
/// </summary>
public enum TowerTypes {
	heal, fire, frost, poison, weakness, strength
}

/// <summary>
/// player is 0 here and in TextTypes because both lists start with it; from farmer on the numbers
/// diverge.
/// </summary>
public enum UnitTypes {
	player, farmer, swordman, spearman, warrior, archer, shieldholder, horseman, axethrower, berserk, bomber, golem, catapult
}
