/*
 * Static helpers for a card game client: timestamped file logging, server-time conversion, delayed
 * callbacks through DOTween, short display strings for amounts, a lazily built experience table
 * with level lookup, and localized mission and special-hand names. The core is card logic: a card
 * code is a suit letter followed by a number, which GetCardValue and GetCardSuit turn into a rank
 * and a suit and GetCardEnum packs into one ordering number. CompareCards and GetComboValue score
 * plays from these numbers, while the list finders search a hand for pairs, triples, straights,
 * flushes, full houses and larger sets. Most of the search and scoring methods sort the caller's
 * list in place, so a hand passed in comes back reordered. The rest builds referral codes, reaches
 * the clipboard through reflection, classifies the screen aspect ratio and builds colors from
 * bytes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;

public class CapsaUtilities
{
	/// <summary>
	/// Built on first use by ExpTable or GetLevel; holds 50 cumulative experience thresholds, with
	/// index 0 equal to zero.
	/// </summary>
	private static List<int> _expTable;
	public static AndroidJavaObject g_androidPlugin;
	public static int MINIMUM_BET = 10000;
	private static String directory = Application.persistentDataPath +"/Log"; 
	/// <summary>
	/// Both paths are fixed when the class is first initialized, so every write in a running
	/// process goes to the file named for the day of that first access.
	/// </summary>
	private static string LogPath = Application.persistentDataPath+"/Log/log_"+DateTime.Now.ToString("yyyyMMdd")+".txt"; 
	
	/// <summary>
	/// Read access that builds the table on first use.
	/// </summary>
	public static List<int> ExpTable
	{
		get
		{
			if (_expTable == null)
			{
				MakeExpTable();
			}
			return _expTable;
		}		
	}
	/// <summary>
	/// Appends one timestamped line to the log file and echoes the same line to the Unity console;
	/// the directory is created on demand.
	/// </summary>
	public static void writeGameLog(string gameLog)
	{
		if(!Directory.Exists(directory))
			Directory.CreateDirectory(directory);
		
		FileStream file = null;
        file = new FileStream(LogPath, FileMode.Append);
        // Once the file exceeds 2,048,000 bytes it is reopened with FileMode.Create, which
        // truncates it, so the log restarts empty instead of growing further.
        if (file.Length > 2048000)
        {
            file.Close();
            file = new FileStream(LogPath, FileMode.Create, FileAccess.Write);
        }
        
        
		StreamWriter txtWriter = new StreamWriter(file);
		string gLog = DateTime.Now.ToString("yyyyMMdd HH:mm:ss")+" "+gameLog;
		txtWriter.WriteLine(gLog);
		
		// Closing the writer flushes the line and also closes the underlying stream, so the
		// following Close has nothing left to do.
		txtWriter.Close();
		file.Close();
		Debug.Log(gLog);
	}
	
	/// <summary>
	/// Treats serverTicks as whole seconds since the epoch date built below and returns the
	/// matching DateTime tick count. Example: 60 becomes 600,000,000 ticks added to the epoch's
	/// ticks, one minute past it.
	/// </summary>
	public static long ConvertServerTicksToClientTicks(long serverTicks)
	{
		DateTime startDate = new DateTime(1970,1,1);
		
		long serverStartTicks = startDate.Ticks;
		long clientTicks = (serverTicks * TimeSpan.TicksPerSecond) + serverStartTicks;
		return clientTicks;
	}
	
	/// <summary>
	/// Runs callback once after delay seconds using a DOTween sequence of an interval followed by
	/// the callback; no handle is returned, so the call can't be cancelled through this method.
	/// </summary>
	public static void CallDelayedMethod(float delay, TweenCallback callback) {
		DG.Tweening.Sequence seq = DOTween.Sequence();
		seq.AppendInterval(delay);
		seq.AppendCallback(callback);
		seq.Play();
	}
	
    public static object GetEnumFromString(Type type, string name)
    {
        // Parses case-insensitively; a name that matches no member makes Enum.Parse throw.
        return Enum.Parse(type, name, true);
    }

    /// <summary>
    /// Shortens amounts above 999 to at most four characters plus a K, M or B suffix, cutting
    /// rather than rounding to two decimals; the sign is dropped, so negative amounts display like
    /// positive ones.
    /// </summary>
    public static string ConvertDisplayNumber(long number)
    {
        if (number < 0)
            number *= -1;
        string result;
        if (number < 1000)
        {
            result = String.Format("{0:N0}", number);
        }
        else if (number < 1000000)
        {
            // Floors to hundredths of a thousand: 12,345 gives 1234.5, floored to 1234, then
            // 12.34, shown as 12.3K after the four-character cut; 123,456 cuts to "123." and the
            // Replace drops the trailing dot, giving 123K; 5,000 formats as 5.00, loses ".00" and
            // becomes 5K, while 1,200 stays 1.20K.
            var str = String.Format("{0:N2}", Math.Round(Math.Floor(number / 10f) / 100, 2)).Replace(".00", string.Empty);
            result = (str.Substring(0, Mathf.Min(4, str.Length)) + "K").Replace(".K", "K");
        }
        else if (number < 1000000000)
        {
            // Same scheme in millions: 1,234,567 divided by 10,000 is 123.4567, floored to 123,
            // giving 1.23M.
            var str = String.Format("{0:N2}", Math.Round(Math.Floor(number / 10000f) / 100, 2)).Replace(".00", string.Empty);
            result = (str.Substring(0, Mathf.Min(4, str.Length)) + "M").Replace(".M", "M");
        }
        else
        {
            // Same scheme in billions, dividing by ten million before flooring to hundredths.
            var str = String.Format("{0:N2}", Math.Round(Math.Floor(number / 10000000f) / 100, 2)).Replace(".00", string.Empty);
            result = (str.Substring(0, Mathf.Min(4, str.Length)) + "B").Replace(".B", "B");
        }
        return result;
    }

    /// <summary>
    /// Like ConvertDisplayNumber but keeps full grouped digits below one million and rounds to two
    /// decimals instead of flooring.
    /// </summary>
    public static string ConvertDisplayNumberForResult(long number)
    {
        if (number < 0)
            number *= -1;
        string result;
        if (number < 1000000)
        {
            result = String.Format("{0:N0}", number);
        }
        else if (number < 1000000000)
        {
            // Rounds: 12,345,678 gives 12.345678, rounded to 12.35 and cut to 12.3M; 2,500,000
            // gives 2.50M.
            var str = String.Format("{0:N2}", Math.Round(number / 1000000f, 2)).Replace(".00", string.Empty);
            result = (str.Substring(0, Mathf.Min(4, str.Length)) + "M").Replace(".M", "M");
        }
        else
        {
            var str = String.Format("{0:N2}", Math.Round(number / 1000000000f, 2)).Replace(".00", string.Empty);
            result = (str.Substring(0, Mathf.Min(4, str.Length)) + "B").Replace(".B", "B");
        }
        return result;
    }

	/// <summary>
	/// Fills a 50-entry table: entry 0 is 0, then each entry adds a step that starts at 300 and
	/// grows by 17% per level after the first. Example: 300, then 300 + 351 = 651, then 651 +
	/// 410.67 rounded to 1062.
	/// </summary>
	private static void MakeExpTable()
	{
		float increment =  300;
		float originalValue = 0;
		_expTable = new List<int>();
		_expTable.Add(0);
		for (int i = 0; i < 49; i++)
		{
			// The first step stays at 300; growth starts from the second.
			if (i > 0)
				increment += increment*0.17f;
			originalValue += increment;
			_expTable.Add(Mathf.RoundToInt(originalValue));
		}
	}
	
	/// <summary>
	/// Returns the 1-based level whose threshold exp has reached, scanning the ascending table
	/// until a threshold exceeds exp. Example: 650 passes 0 and 300 but not 651, so j ends at 1 and
	/// the level is 2; any exp at or above the last entry gives 50, and a negative exp gives 0.
	/// </summary>
	public static int GetLevel(int exp)
	{
		if (_expTable == null)
		{
			MakeExpTable();
		}
		
		int i = -1;
		// The bound 50 matches the table size MakeExpTable builds; changing one requires changing
		// the other.
		for (int j = 0; j < 50; j++)
		{
			if (exp >= _expTable[j]) {
				i = j;
			} else {
				break;
			}
		}
		return i+1;
	}
	
	/// <summary>
	/// Checks run from the highest band down and the first match wins, so any level of 50 or more
	/// gives 8 and anything below 10, including zero or negative levels, gives 1.
	/// </summary>
	public static int GetLevelTextureID(int level)
	{
		//50 : 8
		//48 - 49: 7
		//44 - 47 : 6
		//38 - 43 : 5
		//30 - 37 : 4
		//20 - 29 : 3
		//10 - 19 : 2
		//1 - 9 : 1
		
		if (level >=50)
			return 8;
		
		if (level >= 48)
			return 7;
		
		if (level >= 44)
			return 6;
		
		if (level >= 38)
			return 5;
		
		if (level >= 30)
			return 4;
		
		if (level >= 20)
			return 3;
		
		if (level >= 10)
			return 2;
		
		return 1;
	}
	
	public enum PLAYER_BUFF_INDEX
	{
		PLAYER_BUFF_JUMPROOM = 11,
		PLAYER_BUFF_JOKERX2 = 12,
		PLAYER_BUFF_SUPERADMIN = 13,
		PLAYER_BUFF_BANKER = 14,
		PLAYER_BUFF_WINNER = 15,
		PLAYER_BUFF_LUCKIER = 16,
		PLAYER_BUFF_ADVENTURER = 17,
	}
	/// <summary>
	/// Maps a mission id to its localized title by comparing it against the server constants in
	/// turn; an id that matches none returns an empty string.
	/// </summary>
	public static string getMissionName(int missionID)
	{
		if (missionID == ServerConstant.MISSION_DOUBLE_JACKS)
			return StringDataManager.GetString("SCENES","GAME_2JACKS");
		
		if (missionID == ServerConstant.MISSION_DOUBLE_QUEENS)
			return StringDataManager.GetString("SCENES","GAME_2QUEENS");
		
		if (missionID == ServerConstant.MISSION_DOUBLE_KINGS)
			return StringDataManager.GetString("SCENES","GAME_2KINGS");
		
		if (missionID == ServerConstant.MISSION_DOUBLE_ACES)
			return StringDataManager.GetString("SCENES","GAME_2ACES");
		
		if (missionID == ServerConstant.MISSION_BIG_2)
			return StringDataManager.GetString("SCENES","GAME_BIG2");
		
		if (missionID == ServerConstant.MISSION_STRAIGHT)
			return StringDataManager.GetString("SCENES","GAME_BTN_STRAIGHT");
		
		if (missionID == ServerConstant.MISSION_FLUSH)
			return StringDataManager.GetString("SCENES","GAME_BTN_FLUSH");
		
		if (missionID == ServerConstant.MISSION_FULL_HOUSE)
			return StringDataManager.GetString("SCENES","GAME_BTN_FULLHOUSE");
		
		if (missionID == ServerConstant.MISSION_FOUR_OF_KIND)
			return StringDataManager.GetString("SCENES","GAME_BTN_FOURKIND");
		
		return string.Empty;
	}
	
	/// <summary>
	/// Maps a special-hand modifier to a localized name; 2 through 5 have their own keys, and every
	/// other value, including 0, 1 and negatives, falls through to the last key.
	/// </summary>
	public static string getSpecialName(int modifier)
	{
		if (modifier == 2)
			return StringDataManager.GetString("SCENES","GAME_BTN_FOURKIND");
		
		if (modifier == 3)
			return StringDataManager.GetString("SCENES","GAME_BTN_STRAIGHTFLUSH");
		
		if (modifier == 4)
			return StringDataManager.GetString("SCENES","GAME_ROYALFLUSH");
		
		if (modifier == 5)
			return StringDataManager.GetString("NOTIFICATION","DRAGON");

		
		return StringDataManager.GetString("NOTIFICATION","GRAND_DRAGON");
	}
	
	/// <summary>
	/// Packs rank and suit into one ordering number with rank first, so a higher rank always wins
	/// and suit only breaks ties. Example: code number 5 in suit H gives rank 2 and suit 2, so 2 *
	/// 4 + 2 = 10; S with code number 2 gives 12 * 4 + 3 = 51, the top regular card. Returns -1 if
	/// either part is invalid.
	/// </summary>
	public static int GetCardEnum(string cardCode)
    {
		int cardSuit = GetCardSuit(cardCode);
        int cardValue = GetCardValue(cardCode);
        
        if (cardSuit >= 0 && cardValue >= 0)
        {
	        int cardEnum = cardValue * 4 + cardSuit;
	        return cardEnum;
        }
        
        return -1;
    }
	
	/// <summary>
	/// Reads the number after the suit letter and rotates it so code numbers 3 through 13 become
	/// ranks 0 through 10, and 1 and 2 become 11 and 12; 99 maps to 96, far above every other rank.
	/// Any exception, such as a code too short to hold a number or a non-integer remainder, returns
	/// -1.
	/// </summary>
	public static int GetCardValue(string cardCode)
    {
		try
		{
	        int cardValue = int.Parse(cardCode.Substring(1));
			if (cardValue == 99)
			{
				return 96;
			}
			
			// Example: 3 gives 13 % 13 = 0, 13 gives 23 % 13 = 10, 1 gives 11 and 2 gives 12.
			return (cardValue + 10) % 13;
		}
		catch
		{
			return -1;
		}
    }
	
	/// <summary>
	/// Reads the first character case-insensitively: D, C, H and S give 0 to 3, and J gives 4.
	/// Unlike GetCardValue there is no catch, so an empty or null code throws instead of returning
	/// -1.
	/// </summary>
	public static int GetCardSuit(string cardCode)
    {
		if (cardCode.Substring(0, 1).ToUpper().Equals("D"))
		{
			return 0;
		}
		else if (cardCode.Substring(0, 1).ToUpper().Equals("C"))
		{
			return 1;
		}
		else if (cardCode.Substring(0, 1).ToUpper().Equals("H"))
		{
			return 2;
		}
		else if (cardCode.Substring(0, 1).ToUpper().Equals("S"))
		{
			return 3;
		}
		else if (cardCode.Substring(0, 1).ToUpper().Equals("J"))
		{
			return 4;
		}
		else
		{
			// Invalid card suit
			return -1;
		}
    }
	
	/// <summary>
	/// Returns a positive number when playerCard outranks tableCard, zero when they rank equally
	/// and a negative number otherwise. -1 is also returned for every rejected play: mismatched
	/// sizes, non-matching pairs or triples, four cards, or a five-card play that forms no combo or
	/// holds a J card.
	/// </summary>
	public static int CompareCards(List<CardObject> playerCard, List<CardObject> tableCard)
	{
		if (playerCard.Count == 1)
		{
			// A single J card beats anything, even when the table holds a different number of
			// cards, so this check comes before the size check.
			if (GetCardSuit(playerCard[0].CardCode) == 4)
				return 1;
			
			if (playerCard.Count != tableCard.Count)
			{
				return -1;
			}
			
			// Singles compare by full enum, so equal ranks are settled by suit.
			return GetCardEnum(playerCard[0].CardCode) - GetCardEnum(tableCard[0].CardCode);
		}
		else if (playerCard.Count == 2)
		{
			if (GetCardValue(playerCard[0].CardCode) == GetCardValue(playerCard[1].CardCode))
			{
				// When the game's roundSpec flag is on, a pair whose codes both have the digit 2
				// right after the suit letter wins outright, again before the size check.
				if (GameManager.Instance.roundSpec && playerCard[0].CardCode.Substring(1,1).ToUpper().Equals("2") && playerCard[1].CardCode.Substring(1,1).ToUpper().Equals("2"))
				{
					return 1;
				}
				if (playerCard.Count != tableCard.Count)
				{
					return -1;
				}
			
				// Pairs rank by their higher card's enum, so among equal ranks the pair holding
				// the higher suit wins.
				return Mathf.Max(GetCardEnum(playerCard[0].CardCode), GetCardEnum(playerCard[1].CardCode)) - Mathf.Max(GetCardEnum(tableCard[0].CardCode), GetCardEnum(tableCard[1].CardCode));
			}
		}
		else if (playerCard.Count == 3)
		{
			if (playerCard.Count != tableCard.Count)
			{
				return -1;
			}
			
			if (GetCardValue(playerCard[0].CardCode) == GetCardValue(playerCard[1].CardCode) &&
				GetCardValue(playerCard[0].CardCode) == GetCardValue(playerCard[2].CardCode))
			{
				// Triples compare by their highest enum; three cards of differing ranks fall
				// through to -1.
				return Mathf.Max(new int[]{GetCardEnum(playerCard[0].CardCode), GetCardEnum(playerCard[1].CardCode), GetCardEnum(playerCard[2].CardCode)}) -
					Mathf.Max(new int[]{GetCardEnum(tableCard[0].CardCode), GetCardEnum(tableCard[1].CardCode), GetCardEnum(tableCard[2].CardCode)});
			}
		}
		else if (playerCard.Count == 5)
		{
			if (playerCard.Count != tableCard.Count)
			{
				return -1;
			}
			
			// GetComboValue sorts playerCard here and tableCard at the return, so both lists come
			// back reordered by ValueCardOrder.
			int cardComboValue = GetComboValue(playerCard);
			
			if (cardComboValue < 0)
			{
				// Invalid combo
				return -1;
			}
			
			for (int i = 0; i < playerCard.Count; ++i)
			{
				if (GetCardSuit(playerCard[i].CardCode) == 4)
				{
					return -1;
				}
			}
			
			// If tableCard forms no combo its value is -1, so any valid player combo comes out
			// positive.
			return cardComboValue - GetComboValue(tableCard);			
		}
		return -1;
		
	}
	
	/// <summary>
	/// Scores a five-card hand on one scale where each category has its own band for suits D
	/// through S: straights use the top card's enum (0 to 51), flushes 52 to 103, full houses 104
	/// to 155, four of a kind 156 to 207 and straight flushes 208 and up. A higher category
	/// therefore always beats a lower one. Returns -1 for other hand sizes or when nothing matches.
	/// </summary>
	public static int GetComboValue(List<CardObject> playerHand)
	{
		if (playerHand.Count == 5)
		{
			int isStraightValue = isStraight(playerHand);
			int isFlushValue = isFlush(playerHand);
			
			// isStraight runs first and sorts the hand, so the card isFlush reads from index 4 is
			// the last one in ValueCardOrder.
			if (isStraightValue > -1 && isFlushValue > -1)
			{
				// Example: a straight topped by an S card with code number 7 has enum 4 * 4 + 3 =
				// 19, so the straight flush scores 227.
				return isStraightValue + 208;
			}
			return Mathf.Max(new int[]{isStraightValue, isFlushValue, isFullHouse(playerHand)});
		}
		
		return -1;
	}
	
	/// <summary>
	/// Sorts in place and requires each neighbouring rank to rise by exactly one, so it depends on
	/// ValueCardOrder putting ranks in ascending order. Runs can reach ranks 11 and 12 but never
	/// wrap back to 0. Returns the last card's enum; code numbers 3 to 7 ending in an S card give
	/// 19.
	/// </summary>
	public static int isStraight(List<CardObject> playerHand)
	{
		playerHand.Sort(new ValueCardOrder());
		if (playerHand.Count == 5)
		{
			bool isStraight = true;
			for (int i = 0; i < 4; ++i)
			{
				if (GetCardValue(playerHand[i + 1].CardCode) - GetCardValue(playerHand[i].CardCode) != 1)
				{
					isStraight = false;
					break;
				}
			}
			
			if (isStraight)
			{
				return GetCardEnum(playerHand[4].CardCode);
			}
			return -1;
		}
		return -1;
	}
	
	/// <summary>
	/// Needs all five suits equal, compared pairwise, and scores 52 + suit * 13 + rank of the card
	/// at index 4, so suit outweighs rank and any S flush beats any H flush. Example: an H flush
	/// whose index-4 card has rank 12 gives 52 + 26 + 12 = 90.
	/// </summary>
	public static int isFlush(List<CardObject> playerHand)
	{
		if (playerHand.Count == 5)
		{
			bool isFlush = true;
			for (int i = 0; i < 4; ++i)
			{
				if (GetCardSuit(playerHand[i].CardCode) != GetCardSuit(playerHand[i + 1].CardCode))
				{
					isFlush = false;
					break;
				}
			}
			
			if (isFlush)
			{
				return 52 + GetCardSuit(playerHand[4].CardCode) * 13 + GetCardValue(playerHand[4].CardCode);
			}
			return -1;
		}
		return -1;
	}
	
	/// <summary>
	/// Groups enums by rank; five cards with exactly two distinct ranks must split 3 + 2 or 4 + 1.
	/// The loop skips groups of one or two, so the result comes from the larger group whatever
	/// order the dictionary yields.
	/// </summary>
	public static int isFullHouse(List<CardObject> playerHand)
	{		
		if (playerHand.Count == 5)
		{		
			Dictionary<int,List<int>> cardValue = new Dictionary<int,List<int>>();
			for (int i = 0; i < 5; ++i)
			{
				if (cardValue.ContainsKey(GetCardValue(playerHand[i].CardCode)))
				{
					cardValue[GetCardValue(playerHand[i].CardCode)].Add(GetCardEnum(playerHand[i].CardCode));
				}
				else
				{
					cardValue.Add(GetCardValue(playerHand[i].CardCode), new List<int>());
					cardValue[GetCardValue(playerHand[i].CardCode)].Add(GetCardEnum(playerHand[i].CardCode));
				}
			}
			
			if (cardValue.Count == 2)
			{				
				foreach (KeyValuePair<int, List<int>> iter in cardValue)
				{
					if (iter.Value.Count > 3) {
						// Four of a kind + single: enum of the fourth card of the quad plus offset.
						return iter.Value[3] + 156;
					}
					else if (iter.Value.Count == 3)
					{
						// Triple + pair: enum of the third card of the triple plus offset.
						return iter.Value[2] + 104;
					}
				}
				
				return -1;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Finds non-overlapping triples after sorting the hand in place. After a triple the loop skips
	/// its two remaining cards, so four equal ranks yield one triple. Example: ranks 0,0,0,0,1,1,1
	/// give the triple at positions 0 to 2, a failed window at 3, then the triple at 4 to 6.
	/// Returns null, not an empty list, when none is found or the hand has fewer than three cards.
	/// </summary>
	public static List<List<CardObject>> GetTripleList(List<CardObject> playerHand)
	{
		if (playerHand.Count >= 3)
		{
			bool isTriple;
			List<CardObject> triple = new List<CardObject>();
			List<List<CardObject>> tripleList = null;
			playerHand.Sort(new ValueCardOrder());
			
			for (int i = 0; i < (playerHand.Count - 2); ++i)
			{
				isTriple = true;
				triple.Add(playerHand[i]);
				for (int j = (i + 1); j <= (i + 2); ++j)
				{
					if (GetCardValue(playerHand[j].CardCode) != GetCardValue(playerHand[i].CardCode))
					{
						isTriple = false;
						// Setting i to j - 1 makes the loop's ++i start the next window at j, the
						// card that broke the run.
						i = j - 1;
						break;
					}
					else
					{
						triple.Add(playerHand[j]);						
					}
				}
				if (isTriple)
				{
					if (tripleList == null)
					{
						tripleList = new List<List<CardObject>>();
					}
					tripleList.Add(new List<CardObject>(triple));
					i += 2;
				}
				
				triple.Clear();
			}
			return tripleList;
		}
		
		return null;
	}
	/// <summary>
	/// Collects five-card runs of consecutive ranks while tolerating repeats. A repeated rank
	/// extends the window end, restrictedLoop, by one, and checkValue holds that rank until the
	/// next higher rank arrives. Only the first card of each repeated rank inside a run is kept.
	/// Example: ranks 0,1,1,2,3,4 give one run from start 0; from start 1 the window can't grow
	/// past the last card, only four cards collect, and the Count == 5 test drops it.
	/// </summary>
	public static List<List<CardObject>> GetStraightList(List<CardObject> playerHand)
	{
		if (playerHand.Count >= 5)
		{
			bool isStraight;
			List<CardObject> straight = new List<CardObject>();
			List<List<CardObject>> straightList = null;
			playerHand.Sort(new ValueCardOrder());
			
			// Every starting card is tried, so a repeated lowest rank yields one run per copy;
			// starts beyond Count - 5 are not tried.
			for (int i = 0; i < (playerHand.Count - 4); ++i)
			{
				isStraight = true;
				straight.Add(playerHand[i]);
				
				int restrictedLoop = i + 4;
				int checkValue = -1;
				
				for (int j = i; j < restrictedLoop; ++j)
				{
					if (checkValue != -1)
					{						
						if (GetCardValue(playerHand[j+1].CardCode) - checkValue != 1) //if (value of the current card - the duplicated card value) != 1)
						{
							// we have 2 duplicate card and the straight sequence is 5 4 4 3
							if (GetCardValue(playerHand[j + 1].CardCode) == checkValue)
					        {
								// The window never extends past the last card; a run that needed
								// more cards ends short and fails the Count == 5 check.
								if (restrictedLoop < playerHand.Count - 1)
							     	restrictedLoop++;
						    }
							else
							{
								isStraight = false;
								break;
							}
						}
						else
						{
							checkValue = -1;
							straight.Add(playerHand[j + 1]);
						}
					}						
					else if (GetCardValue(playerHand[j+1].CardCode) - GetCardValue(playerHand[j].CardCode) != 1)	
					{
						// We have 1 duplicate card in the sequence
						if (GetCardValue(playerHand[j + 1].CardCode) == GetCardValue(playerHand[j].CardCode))
				        {
							checkValue = GetCardValue(playerHand[j+1].CardCode);
							if (restrictedLoop < playerHand.Count - 1)
						     	restrictedLoop++;
					    }
						else
						{
							// we don't have duplicate card in the sequence, and the
							// value of the next card minus 1 is not equal to current card
							isStraight = false;
							break;
						}						
					}
					else
					{
						straight.Add(playerHand[j + 1]);
					}
				}
				
				if (isStraight && straight.Count == 5)
				{										
					if (straightList == null)
					{
						straightList = new List<List<CardObject>>();
					}
					
					straightList.Add(new List<CardObject>(straight));
				}
				
				straight.Clear();
			}
			return straightList;
		}
		
		return null;
	}
	
	/// <summary>
	/// Sorts by suit, buckets card positions per suit, and for each suit holding five or more cards
	/// takes the first five in sorted order. This gives at most one flush per suit, in the order D,
	/// C, H, S. J cards and invalid suits fall into no bucket, and the result is null when no suit
	/// reaches five.
	/// </summary>
	public static List<List<CardObject>> GetFlushList(List<CardObject> playerHand)
	{
		if (playerHand.Count >= 5)
		{			
			List<List<CardObject>> flushList = null;
			playerHand.Sort(new SuitCardOrder());
		
			List<int> suitDiamond = new List<int>();
			List<int> suitClove = new List<int>();
			List<int> suitHeart = new List<int>();
			List<int> suitSpade = new List<int>();

			for (int i = 0; i < playerHand.Count; ++i)
			{
				if (GetCardSuit(playerHand[i].CardCode) == 0)
				{
					suitDiamond.Add(i);
				}
				else if (GetCardSuit(playerHand[i].CardCode) == 1)
				{
					suitClove.Add(i);
				}
				else if (GetCardSuit(playerHand[i].CardCode) == 2)
				{
					suitHeart.Add(i);
				}
				else if (GetCardSuit(playerHand[i].CardCode) == 3)
				{
					suitSpade.Add(i);
				}
			}
			
			if (suitDiamond.Count >= 5)
			{
				List<CardObject> flushHand = new List<CardObject>();
				for (int i = 0; i < 5; ++i)
				{
					flushHand.Add(playerHand[suitDiamond[i]]);
				}
				if (flushList == null)
				{
					flushList = new List<List<CardObject>>();
				}
				flushList.Add(flushHand);
			}
			
			if (suitClove.Count >= 5)
			{
				List<CardObject> flushHand = new List<CardObject>();
				for (int i = 0; i < 5; ++i)
				{
					flushHand.Add(playerHand[suitClove[i]]);
				}
				if (flushList == null)
				{
					flushList = new List<List<CardObject>>();
				}
				flushList.Add(flushHand);
			}
			
			if (suitHeart.Count >= 5)
			{
				List<CardObject> flushHand = new List<CardObject>();
				for (int i = 0; i < 5; ++i)
				{
					flushHand.Add(playerHand[suitHeart[i]]);
				}
				if (flushList == null)
				{
					flushList = new List<List<CardObject>>();
				}
				flushList.Add(flushHand);
			}
			
			if (suitSpade.Count >= 5)
			{
				List<CardObject> flushHand = new List<CardObject>();
				for (int i = 0; i < 5; ++i)
				{
					flushHand.Add(playerHand[suitSpade[i]]);
				}
				if (flushList == null)
				{
					flushList = new List<List<CardObject>>();
				}
				flushList.Add(flushHand);
			}
			
			return flushList;
		}
		
		return null;
	}
	
	/// <summary>
	/// Finds triples the same way as GetTripleList and completes each with the lowest pair of
	/// another rank from GetLowestPairCard. A triple with no pair available is dropped, and since
	/// the index isn't advanced past it, the next window starts one card later.
	/// </summary>
	public static List<List<CardObject>> GetFullHouseList(List<CardObject> playerHand)
	{
		if (playerHand.Count < 5)
	        return null;

	    List<CardObject> fullHouse = new List<CardObject>();
	    List<List<CardObject>> FullHouseList = null;
	    playerHand.Sort(new ValueCardOrder());

	    for (int currentCard = 0; currentCard < (playerHand.Count - 2); ++currentCard)
	    {
	        bool isTriple = true;
	        fullHouse.Add(playerHand[currentCard]);

	        for (int nextCard = (currentCard + 1); nextCard <= (currentCard + 2); ++nextCard)
	        {
	            if (GetCardValue(playerHand[nextCard].CardCode) != GetCardValue(playerHand[currentCard].CardCode))
	            {
	                isTriple = false;
	                currentCard = nextCard - 1;
	                break;
	            }
	            else
	            {
	                fullHouse.Add(playerHand[nextCard]);
	            }
	        }

	        if (isTriple)
	        {
	            // Excluding the triple's rank keeps the pair from reusing cards of that rank.
	            List<CardObject> pair = GetLowestPairCard(playerHand, new List<int> { GetCardValue(fullHouse[0].CardCode) });
	            if (pair != null)
	            {
	                fullHouse.AddRange(pair);
	                if (FullHouseList == null)
	                {
	                    FullHouseList = new List<List<CardObject>>();
	                }
	                FullHouseList.Add(new List<CardObject>(fullHouse));
	                currentCard += 2;
	            }
	        }

	        fullHouse.Clear();
	    }
	    return FullHouseList;
	}

	/// <summary>
	/// Finds non-overlapping groups of four equal ranks and adds the lowest card of another rank
	/// from GetLowestSingleCard as the fifth card; the skipping mirrors GetTripleList with a window
	/// of four.
	/// </summary>
	public static List<List<CardObject>> GetFourOfAKindList(List<CardObject> playerHand)
	{
		if (playerHand.Count >= 5)
		{			
			bool isFourOfAKind;
			List<CardObject> fourOfAKind = new List<CardObject>();
			List<List<CardObject>> fourOfAKindList = null;
			playerHand.Sort(new ValueCardOrder());
			
			for (int i = 0; i < (playerHand.Count - 3); ++i)
			{
				isFourOfAKind = true;
				fourOfAKind.Add(playerHand[i]);
				for (int j = (i + 1); j <= (i + 3); ++j)
				{
					if (GetCardValue(playerHand[j].CardCode) != GetCardValue(playerHand[i].CardCode))
					{
						isFourOfAKind = false;
						i = j - 1;
						break;
					}
					else
					{
						fourOfAKind.Add(playerHand[j]);						
					}
				}
				if (isFourOfAKind)
				{
					fourOfAKind.Add(GetLowestSingleCard(playerHand, GetCardValue(fourOfAKind[0].CardCode)));
					if (fourOfAKindList == null)
					{
						fourOfAKindList = new List<List<CardObject>>();
					}
					fourOfAKindList.Add(new List<CardObject>(fourOfAKind));
					i += 3;
				}
				
				fourOfAKind.Clear();
			}
			return fourOfAKindList;
		}
		
		return null;
	}
	
	/// <summary>
	/// Sorts by suit and slides a five-card window that must share one suit with ranks rising by
	/// one, so it depends on SuitCardOrder also ordering ranks within each suit. Cards with code
	/// number 1 or 2 may not sit in the first four positions, so code number 1 can only top a run,
	/// and runs reaching code number 2 are left to GetRoyalFlushList.
	/// </summary>
	public static List<List<CardObject>> GetStraightFlushList(List<CardObject> playerHand)
	{
		if (playerHand.Count >= 5)
		{			
			bool isStraightFlush;
			List<CardObject> straightFlush = new List<CardObject>();
			List<List<CardObject>> straightFlushList = null;
			playerHand.Sort(new SuitCardOrder());
			
			for (int i = 0; i < (playerHand.Count - 4); ++i)
			{
				isStraightFlush = true;
				straightFlush.Add(playerHand[i]);
				for (int j = i; j < (i + 4); ++j)
				{
					if ((GetCardSuit(playerHand[j].CardCode) != GetCardSuit(playerHand[j+1].CardCode))
						|| (GetCardValue(playerHand[j+1].CardCode) - GetCardValue(playerHand[j].CardCode) != 1))	
					{
						isStraightFlush = false;
						break;
					}
					else
					{
						if (playerHand[j].CardCode.Substring(1).Equals("1") ||
							playerHand[j].CardCode.Substring(1).Equals("2"))
						{
							isStraightFlush = false;
							break;
						}
						else
						{
							straightFlush.Add(playerHand[j+1]);
						}
					}
				}
				
				if (isStraightFlush)
				{					
					if (straightFlushList == null)
					{
						straightFlushList = new List<List<CardObject>>();
					}
					
					straightFlushList.Add(new List<CardObject>(straightFlush));
				}
				
				straightFlush.Clear();
			}
			return straightFlushList;
		}
		
		return null;
	}
	
	/// <summary>
	/// Same window test as GetStraightFlushList without the code-number ban, accepting only a run
	/// that starts at code number 11 and ends at code number 2, that is ranks 8 through 12.
	/// </summary>
	public static List<List<CardObject>> GetRoyalFlushList(List<CardObject> playerHand)
	{
		if (playerHand.Count >= 5)
		{			
			bool isRoyalFlush;
			List<CardObject> royalFlush = new List<CardObject>();
			List<List<CardObject>> royalFlushList = null;
			playerHand.Sort(new SuitCardOrder());
			
			for (int i = 0; i < (playerHand.Count - 4); ++i)
			{
				isRoyalFlush = true;
				royalFlush.Add(playerHand[i]);
				for (int j = i; j < (i + 4); ++j)
				{
					if ((GetCardSuit(playerHand[j].CardCode) != GetCardSuit(playerHand[j+1].CardCode))
						|| (GetCardValue(playerHand[j+1].CardCode) - GetCardValue(playerHand[j].CardCode) != 1))	
					{
						isRoyalFlush = false;
						break;
					}
					else
					{
						royalFlush.Add(playerHand[j+1]);
					}
				}
				
				if (isRoyalFlush && royalFlush[0].CardCode.Substring(1).Equals("11") && royalFlush[4].CardCode.Substring(1).Equals("2"))
				{					
					if (royalFlushList == null)
					{
						royalFlushList = new List<List<CardObject>>();
					}
					
					royalFlushList.Add(new List<CardObject>(royalFlush));
				}
				
				royalFlush.Clear();
			}
			return royalFlushList;
		}
		
		return null;
	}
	
	/// <summary>
	/// Sorts in place and returns the first card whose rank differs from restrictedValue; the
	/// default of -1 excludes only cards GetCardValue couldn't read. Returns null for an empty hand
	/// or when every card has the restricted rank.
	/// </summary>
	public static CardObject GetLowestSingleCard(List<CardObject> playerHand, int restrictedValue = -1)
	{		
		playerHand.Sort(new ValueCardOrder());
		for (int i = 0; i < playerHand.Count; ++i)
		{
			if (GetCardValue(playerHand[i].CardCode) != restrictedValue)
			{
				return playerHand[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Sorts in place and returns the first adjacent equal-rank pair whose rank isn't listed in
	/// restrictedValue, or null when there is none; only the first card's rank needs checking
	/// because both cards share it.
	/// </summary>
	public static List<CardObject> GetLowestPairCard(List<CardObject> playerHand, List<int> restrictedValue)
	{
		
		playerHand.Sort(new ValueCardOrder());
		List<CardObject> pair = null;
			
		for (int i = 0; i < playerHand.Count - 1; ++i)
		{
			if (!restrictedValue.Contains(GetCardValue(playerHand[i].CardCode)))
			{
				if (GetCardValue(playerHand[i + 1].CardCode) == GetCardValue(playerHand[i].CardCode))
				{
					pair = new List<CardObject>();
					pair.AddMany(playerHand[i], playerHand[i + 1]);
					break;					
				}
			}
		}
		
		return pair;
	}
	
    /// <summary>
    /// Lists every adjacent equal-rank pair, so three cards a, b, c of one rank give (a, b) and (b,
    /// c) but not (a, c). With needSort false, the hand must already be in value order for adjacent
    /// matching to work. Returns null rather than an empty list when no pair exists.
    /// </summary>
    private static List<List<CardObject>> GetPairs(List<CardObject> hand, bool needSort)
    {
        if (hand == null || hand.Count < 2)
        {
            return null;
        }

        if (needSort)
        {
            hand.Sort(new ValueCardOrder());
        }

        List<List<CardObject>> result = new List<List<CardObject>>();
        for (int i = 0, n = hand.Count - 1; i < n; ++i)
        {
            if (GetCardValue(hand[i].CardCode) == GetCardValue(hand[i + 1].CardCode))
            {
                List<CardObject> pair = new List<CardObject>();
                pair.Add(hand[i]);
                pair.Add(hand[i + 1]);
                result.Add(pair);
            }
        }

        return result.Count > 0 ? result : null;
    }

    /// <summary>
    /// Lists every window of three equal ranks, overlapping, so four cards of one rank give two
    /// triples.
    /// </summary>
    public static List<List<CardObject>> GetTriples(List<CardObject> hand, bool needSort)
    {
        if (hand == null || hand.Count < 3)
        {
            return null;
        }

        if (needSort)
        {
            hand.Sort(new ValueCardOrder());
        }

        List<List<CardObject>> result = new List<List<CardObject>>();
        for (int i = 0, n = hand.Count - 2; i < n; ++i)
        {
            if (GetCardValue(hand[i].CardCode) == GetCardValue(hand[i + 1].CardCode) &&
                GetCardValue(hand[i].CardCode) == GetCardValue(hand[i + 2].CardCode))
            {
                List<CardObject> triple = new List<CardObject>();
                triple.Add(hand[i]);
                triple.Add(hand[i + 1]);
                triple.Add(hand[i + 2]);
                result.Add(triple);
            }
        }

        return result.Count > 0 ? result : null;
    }

    /// <summary>
    /// Pairs every triple with every pair that shares no card with it, judged by CardObject
    /// equality in Intersect, which excludes pairs cut from the triple's own cards. Example: ranks
    /// 0,0,0,2,2 give one triple and pairs (0,0), (0,0), (2,2); only the last is disjoint, giving
    /// one full house. Four cards of one rank never form a house with themselves, since every pair
    /// overlaps every triple.
    /// </summary>
    public static List<List<CardObject>> GetFullHouses(List<CardObject> hand, bool needSort)
    {
        if (hand == null || hand.Count < 5)
        {
            return null;
        }

        if (needSort)
        {
            hand.Sort(new ValueCardOrder());
        }
        List<List<CardObject>> triples = GetTriples(hand, false);

        if (triples == null)
        {
            return null;
        }

        // pairs can't be null here, because a triple's first two cards are adjacent and equal, so
        // GetPairs finds at least one pair.
        List<List<CardObject>> pairs = GetPairs(hand, false);
        List<List<CardObject>> result = new List<List<CardObject>>();

        for (int i = 0, ni = triples.Count; i < ni; ++i)
        {
            for (int j = 0, nj = pairs.Count; j < nj; ++j)
            {
                if (triples[i].Intersect(pairs[j]).Count() == 0)
                {
                    List<CardObject> fullHouse = new List<CardObject>();
                    fullHouse.AddRange(triples[i]);
                    fullHouse.AddRange(pairs[j]);
                    result.Add(fullHouse);
                }
            }
        }

        return result.Count > 0 ? result : null;
    }

	/// <summary>
	/// Sorts in place and returns the first three adjacent cards of one rank whose rank isn't in
	/// restrictedValue, or null.
	/// </summary>
	public static List<CardObject> GetLowestTripleCard(List<CardObject> playerHand, List<int> restrictedValue)
	{		
		
		playerHand.Sort(new ValueCardOrder());
		List<CardObject> triple = null;
		
		for (int i = 0; i < playerHand.Count - 2; ++i)
		{
			if (!restrictedValue.Contains(GetCardValue(playerHand[i].CardCode)))
			{
				if (GetCardValue(playerHand[i].CardCode) == GetCardValue(playerHand[i + 1].CardCode) &&
					GetCardValue(playerHand[i].CardCode) == GetCardValue(playerHand[i + 2].CardCode))
				{
					triple = new List<CardObject>();
					triple.AddMany(playerHand[i], playerHand[i + 1], playerHand[i + 2]);
					break;
				}
			}
		}
		
		return triple;
	}
	
	/// <summary>
	/// Cash-priced items sell for Price * 10000; all others sell for Price minus 10% rounded down.
	/// Example: 255 loses floor(25.5) = 25 and sells for 230.
	/// </summary>
	public static int CalculatePropertySellPrice(PropertyData data)
	{
		int newValue = data.Price;
		if (data.PriceType == PriceTagType.Cash)
		{
			newValue *= 10000;
		}
		else
		{
			newValue -= Mathf.FloorToInt(0.1f * newValue);
		}
		return newValue;
	}

	/// <summary>
	/// Builds a referral code from the registration month and the player id offset by 123455,
	/// placing the month's two letters before and after the first three digits. Example: a numeric
	/// id of 1 registered in month 3 gives 123456 and the letters CP, so C123P456. An unparsable
	/// registration time returns an empty string.
	/// </summary>
	public static string playerReferralCode
	{
		get
		{
			ServerManager _serverManager = ServerManager.Instance;
            DateTime rTime;
            if (!DateTime.TryParse(_serverManager.PlayerData.RegistrationTime, out rTime)) {
				return string.Empty;
			}
            int monthIndex = rTime.Month;
			string pID = (_serverManager.PlayerID + 123455).ToString();
			// Month runs from 1 to 12, so Month - 1 always indexes the 12-entry table.
			string monthCode = REGISTER_MONTH_ID_TABLE[monthIndex-1];
			return monthCode[0]+pID.Substring(0,3)+monthCode[1]+pID.Substring(3,pID.Length-3);
		}
	}
	static readonly string[] REGISTER_MONTH_ID_TABLE = new string[]
	{
		"AZ","BX","CP","DT","EW","FP","GK","HU","IT","JE","KS","LF"
	};
	
	/// <summary>
	/// Cached after the first lookup so the reflection search runs once.
	/// </summary>
	private static PropertyInfo _systemCopyBufferProperty = null;
 
    /// <summary>
    /// Looks up GUIUtility's non-public static systemCopyBuffer property and throws when the
    /// running Unity build doesn't expose it under that name and visibility.
    /// </summary>
    private static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (_systemCopyBufferProperty == null)
        {
            Type guiUtilityType = typeof(GUIUtility);
            _systemCopyBufferProperty = guiUtilityType.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
 
            if (_systemCopyBufferProperty == null) { throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed"); }
        }
        return _systemCopyBufferProperty;
    }
 
    /// <summary>
    /// Reads and writes the system clipboard through the reflected property; both accessors pass
    /// null as the target because the property is static.
    /// </summary>
    public static string clipboard
    {
        get
        {
            PropertyInfo prop = GetSystemCopyBufferProperty();
            return (string)prop.GetValue(null, null);
        }
        set
        {
            PropertyInfo prop = GetSystemCopyBufferProperty();
            prop.SetValue(null, value, null);
        }
    }
	
	/// <summary>
	/// Buckets the main camera's width-to-height ratio: 1.7 and wider counts as SixteenNine (16:9
	/// is about 1.78), 1.5 up to that as ThreeTwo, and anything narrower, such as 4:3 at about
	/// 1.33, as FourThree.
	/// </summary>
	public static AspectRatio GetAspectRatio()
	{
		if (Camera.main.aspect >= 1.7f)
			return AspectRatio.SixteenNine;
		
		if (Camera.main.aspect >= 1.5f)
			return AspectRatio.ThreeTwo;
		
		return AspectRatio.FourThree;
	}
	
	/// <summary>
	/// Scales each 0 to 255 byte into Unity's 0 to 1 range, so 128 becomes about 0.502; alpha stays
	/// at Color's default of 1.
	/// </summary>
	public static Color MakeColor(byte red, byte green, byte blue)
	{   
		// use this function to make new colors!
	   return new Color(red / 255f, green / 255f, blue / 255f);
	}
		
	/// <summary>
	/// Same scaling, with alpha converted the same way.
	/// </summary>
	public static Color MakeColor(byte red, byte green, byte blue, byte alpha)
	{   
		// use this function to make new colors!
		return new Color(red / 255f, green / 255f, blue / 255f, alpha / 255f);
	}	
}
