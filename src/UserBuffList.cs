/*
 * Holds a player's buffs keyed by integer index, plus a kick flag.
 */
using System.Collections.Generic;


public class UserBuffList
{

    public Dictionary<int, string> buffData = new Dictionary<int, string>();

    public bool kickStatus = false;
}
