/// <summary>
/// Attack types; the upgrade rows check for ranged to pick which damage stat to show.
/// </summary>
public enum AttackTypes{melee, ranged}
