/*
 * Static signup gold amounts; MainMenuScene shows facebookGold to guests.
 */
using UnityEngine;

public class SignupEvtData
{
    public static long normalGold = 0;
    public static long facebookGold = 0;
    public static long googleGold = 0;
}
