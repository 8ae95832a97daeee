/// <summary>
/// Plain data for one friend: ID, nickname, and online and in-game flags.
/// </summary>
public class FriendStatusData
{
    public int PlayerID;
    public string nickname;
    public bool isOnline;
    public bool isInGame;
}
