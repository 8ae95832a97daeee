/// <summary>
/// Decoration popup tabs in their order; None is the recent list.
/// </summary>
public enum DecorationCategory
{
	None = 0,
	Snack,
	Romantic,
	Thing,
	Cigarette,
	Item,
	Pet,
	Fashion
}
