/// <summary>
/// Names the fifteen boost kinds, from player health and damage to enemy health.
/// </summary>
public enum BoostTypes{playerHp, playerDamage1, playerDamage2, unitCost, unitSpeed, unitDamage, unitRefresh, towerCost, skillRefresh, mine1, mine2, dropDiamond, dropGold, enemyHp1, enemyHp2, }
