using System.Collections.Generic;

/// <summary>
/// Cards ordered by GroupIndex (ungrouped 0 first, then groups 1, 2, ...) so each group sits
/// together, and by rank within it.
/// </summary>
public class GroupedCardOrder : IComparer<CardObject>
{
	public int Compare(CardObject a, CardObject b)
	{
		int result = a.GroupIndex.CompareTo(b.GroupIndex);
		if (result != 0)
			return result;

		return new ValueCardOrder().Compare(a, b);
	}
}
