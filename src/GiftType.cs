/// <summary>
/// Two gift kinds with fixed numbers: Money is 0 and Property is 1.
/// </summary>
public enum GiftType
{
	Money = 0,
	Property = 1
}
