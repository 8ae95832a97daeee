/// <summary>
/// Holds one player's profile as public fields. The three getters return display-ready text.
/// GetPersnalMessage returns the localized NO_PROFILE_MESSAGE when the personal message is null or
/// empty. GetJoinDate and GetLastLogin return an empty string when their value is missing, and
/// otherwise only its first ten characters.
/// </summary>
public class UserProfileData
{
    public string Nickname;
    public string PersonalMessage;
    public long InHandMoney;
    public long BankMoney;
    public int PlayerEXP;
    public CapsaGirl ActiveGirl;
    public int WinCount;
    public int TotalMatchPlayed;
    public int HighestJackpot;
    public int TournamentWinCount;
    public int TotalTournamentPlay;
    public int DailySpinUsage;
    public string LoginID;
    public string LoginType;
    public string RegistrationTime;
    public string LastLogin;
    public int PlayerID;
    public GenderType Gender;
    public int IsFriend;
    public int TotalFriend;
    public long ExpiryDate;
    public int FreeNickname;
    public bool isVip;
    public int TournamentRound;

    public string GetPersnalMessage()
    {
        if (string.IsNullOrEmpty(this.PersonalMessage))
            return StringDataManager.GetString("NOTIFICATION", "NO_PROFILE_MESSAGE");
        return this.PersonalMessage;
    }

    public string GetJoinDate()
    {
        if (string.IsNullOrEmpty(this.RegistrationTime))
            return string.Empty;
        return this.RegistrationTime.Substring(0, 10);
    }

    public string GetLastLogin()
    {
        if (string.IsNullOrEmpty(this.LastLogin))
            return string.Empty;
        return this.LastLogin.Substring(0, 10);
    }
}
