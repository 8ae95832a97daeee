/*
 * Serializable record of a player id and an update-time string.
 */
using UnityEngine;

[System.Serializable]
public class FriendRequestResponse
{
    public int PlayerID;
    public string UpdateTime;
}
