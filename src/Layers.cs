/// <summary>
/// Layers an object is drawn on; hidden keeps pooled objects out of view.
/// </summary>
public enum Layers{def, hidden}
