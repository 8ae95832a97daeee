/// <summary>
/// Plain player list entry holding an ID, an online flag and a gender, all filled by its
/// constructor.
/// </summary>
public class PlayerListData
{
    public int PlayerID;
    public bool isOnline;
    public GenderType Gender;


    public PlayerListData(int id, bool online, GenderType playerGender)
    {
        PlayerID = id;
        isOnline = online;
        Gender = playerGender;
    }
}
