/// <summary>
/// Currency a price is paid in: Cash prices are diamonds.
/// </summary>
public enum PriceTagType
{
	Coin = 0,
	Cash = 1
}
