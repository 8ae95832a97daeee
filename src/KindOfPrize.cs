/// <summary>
/// Three prize places, numbered in order from 0: first 0, second 1, third 2.
/// </summary>
public enum KindOfPrize
{
	first,
	second,
	third
}
