/// <summary>
/// Effect kinds, beginning with none and including several melee attack motions.
/// </summary>
public enum EffectTypes{none, frost, fire, heal, weakness, poison, strength, slow, invulnerable, ranged, meleeThrust, meleeThrustSwing, meleeSwingDown, meleeSwingDownDouble, meleeSwingUp, death, chunk, bomb, magic, ice, water}
