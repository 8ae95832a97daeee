/*
 * Holds one friend's id, name, online and in-game flags, level and money; the constructor copies
 * each argument into its field without checks.
 */
using UnityEngine;

[System.Serializable]
public class FBFriend
{
    public string id;
    public string name;
    public bool onlineStatus;
    public bool gameStatus;
    public int lv;
    public int money;
    public FBFriend(string newID, string newName, bool newOLStatus, bool newGameStatus, int newLv, int newMoney)
    {
        id = newID;
        name = newName;
        onlineStatus = newOLStatus;
        gameStatus = newGameStatus;
        lv = newLv;
        money = newMoney;
    }
}
