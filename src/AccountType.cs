/// <summary>
/// Three account kinds; GameServer is pinned to 0, so Facebook is 1 and GoogleAccount is 2.
/// </summary>
public enum AccountType
{
	GameServer = 0,
	Facebook,
	GoogleAccount
}
