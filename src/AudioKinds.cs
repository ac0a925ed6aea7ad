/// <summary>
/// Audio kinds; the UI windows play their sounds under general.
/// </summary>
public enum AudioKinds{general, music, ambient, melee, ranged, damage, death, skill, effect, walk}
