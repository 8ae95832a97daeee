/// <summary>
/// Server gender value; the names parse from the "male"/"female" strings of Facebook and Google.
/// </summary>
public enum GenderType
{
	Male = 0,
	Female = 1
}
