/*
 * Counters, flags and remaining times for daily spins, gifts, messages, friend requests, bankrupt
 * offers and buffs, read from server JSON.
 */
using UnityEngine;

public class SpecialEventData
{
    public int DailySpinLeft;
    public int DailySpinTotal;
    public int DailySpinDay;
    public int TotalGift;
    public int TotalFriendRequest;
    public int TotalNewMessage;

    public bool BankruptFreeCharge;
    public bool BankruptSpecialOffer;
    public int SpecialOfferTimeLeft;

    public int BuffJumpTimeLeft;
    public int BuffJokerTimeLeft;
    public int BuffSuperAdminTimeLeft;
}
