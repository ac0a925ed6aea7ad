/// <summary>
/// Currency kinds, made up of three diamond values.
/// </summary>
public enum CurrencyTypes{diamond1, diamond2, diamond3}
