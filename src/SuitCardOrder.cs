using System.Collections.Generic;

/// <summary>
/// Cards of one suit next to each other (D, C, H, S, then J), each suit in rising value.
/// </summary>
public class SuitCardOrder : IComparer<CardObject>
{
	public int Compare(CardObject a, CardObject b)
	{
		int result = CapsaUtilities.GetCardSuit(a.CardCode).CompareTo(CapsaUtilities.GetCardSuit(b.CardCode));
		if (result != 0)
			return result;

		return CapsaUtilities.GetCardValue(a.CardCode).CompareTo(CapsaUtilities.GetCardValue(b.CardCode));
	}
}
