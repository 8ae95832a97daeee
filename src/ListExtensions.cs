/*
 * Adds items to a List through AddRange, and shuffles an IList in place.
 */
using System.Collections.Generic;

public static class ListExtensions
{
	public static void AddMany<T>(this List<T> list, params T[] items)
	{
		list.AddRange(items);
	}

	public static void AddMany<T>(this List<T> list, IEnumerable<T> items)
	{
		list.AddRange(items);
	}

	/// <summary>
	/// Shuffles in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			// Unity's int Range excludes its maximum, so j spans 0 to i inclusive.
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
