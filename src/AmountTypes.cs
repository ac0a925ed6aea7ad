/// <summary>
/// Amount categories for collectables; the upgrade screens read all and record spent.
/// </summary>
public enum AmountTypes{all, achieved, collected, bought, spent, bonus}
