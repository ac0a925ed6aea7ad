/// <summary>
/// Enemy categories, sixteen in all, from normal through boss.
/// </summary>
public enum EnemyCategories{normal, sword, spear, slingshot, archer, fighter, torch, warrior, axe, giant, shield, knight, shaman, king, berserk, boss}
