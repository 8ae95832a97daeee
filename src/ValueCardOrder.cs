using System.Collections.Generic;

/// <summary>
/// Rising card rank (value, then suit), as CapsaUtilities.GetCardEnum gives it.
/// </summary>
public class ValueCardOrder : IComparer<CardObject>
{
	public int Compare(CardObject a, CardObject b)
	{
		return CapsaUtilities.GetCardEnum(a.CardCode).CompareTo(CapsaUtilities.GetCardEnum(b.CardCode));
	}
}
