/// <summary>
/// UI language. The value indexes per-language arrays (EN, ID, TH, KR) and the name is the string
/// folder; NORMAL means no language chosen yet.
/// </summary>
public enum Languages
{
	EN = 0,
	ID = 1,
	TH = 2,
	KR = 3,
	NORMAL
}
