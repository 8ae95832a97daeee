/// <summary>
/// Formats a price with thousands separators, as the store does elsewhere ("#,##0").
/// </summary>
public static class MoneyTranslator
{
	public static string translatedComma(int number)
	{
		return number.ToString("#,##0");
	}
}
