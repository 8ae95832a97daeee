/*
 * Stores a friend's id, name, online and game flags, level and money; each constructor argument
 * goes straight into the matching field.
 */
using UnityEngine;
[System.Serializable]
public class Friend
{
    public string id;
    public string name;
    public bool onlineStatus;
    public bool gameStatus;
    public int lv;
    public int money;
    public Friend(string newID, string newName, bool newOLStatus, bool newGameStatus, int newLv, int newMoney)
    {
        id = newID;
        name = newName;
        onlineStatus = newOLStatus;
        gameStatus = newGameStatus;
        lv = newLv;
        money = newMoney;
    }
}
