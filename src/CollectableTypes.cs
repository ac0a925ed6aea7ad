/// <summary>
/// Collectable kinds; the upgrade screens price and pay upgrades in diamond.
/// </summary>
public enum CollectableTypes{gold, diamond, boost}
