/// <summary>
/// Index into SpecialEvetButtonList.buttons.
/// </summary>
public enum SpecialEventButtonIndex
{
	Gift = 0,
	LimitedOffer = 1,
	DailySpin = 2,
	FreeCoins = 3
}
