/// <summary>
/// Three named ratios, numbered in order from 0: FourThree 0, ThreeTwo 1, SixteenNine 2.
/// </summary>
public enum AspectRatio
{
	FourThree,
	ThreeTwo,
	SixteenNine
}
