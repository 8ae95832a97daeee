/*
 * Keeps the recently used decorations and emoticons as JSON under the PlayerPrefs key RecentItem.
 * LoadFromPlayerPref or NewTemporaryData must run first, because the accessors and update methods
 * read m_data, which starts out null. Updates change only memory until SaveToPlayerPref stores
 * them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class TemporaryData
{
	public List<DecorationID> RecentDecoration;
	public List<Emoticon>	  RecentEmoticon;
}

public class TemporaryDataManager
{
	/// <summary>
	/// The static initializer creates the instance, so the null check in Instance is only a
	/// fallback.
	/// </summary>
	static TemporaryDataManager m_instance = new TemporaryDataManager();
	private TemporaryData m_data;

	static TemporaryDataManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new TemporaryDataManager();
			
			return m_instance;
		}
	}
	
	public static void LoadFromPlayerPref()
	{
		if (PlayerPrefs.HasKey("RecentItem") == true)
		{
			string jsonString = PlayerPrefs.GetString("RecentItem");
			Instance.m_data = JsonConvert.DeserializeObject<TemporaryData>(jsonString);
		}
		else
		{
			// When nothing is stored, both lists are seeded with defaults through AddMany, and the
			// result is saved straight away below.
			Instance.m_data = new TemporaryData();
			Instance.m_data.RecentDecoration = new List<DecorationID>();
			Instance.m_data.RecentDecoration.AddMany(DecorationID.Tissue, DecorationID.SugarGlider, DecorationID.Fireworks, DecorationID.CowboyHat, DecorationID.Chocolate, DecorationID.Wine);
			
			Instance.m_data.RecentEmoticon = new List<Emoticon>();
			Instance.m_data.RecentEmoticon.AddMany(Emoticon.ThumbsUp, Emoticon.Begging, Emoticon.Sleepy, Emoticon.Love, Emoticon.Hi);
		}
		
		SaveToPlayerPref();
	}
	
	/// <summary>
	/// Seeds the same defaults as a first load but does not write them to PlayerPrefs.
	/// </summary>
	public static void NewTemporaryData()
	{
		Instance.m_data = new TemporaryData();
		Instance.m_data.RecentDecoration = new List<DecorationID>();
		Instance.m_data.RecentDecoration.AddMany(DecorationID.Tissue, DecorationID.SugarGlider, DecorationID.Fireworks, DecorationID.CowboyHat, DecorationID.Chocolate, DecorationID.Wine);
		
		Instance.m_data.RecentEmoticon = new List<Emoticon>();
		Instance.m_data.RecentEmoticon.AddMany(Emoticon.ThumbsUp, Emoticon.Begging, Emoticon.Sleepy, Emoticon.Love, Emoticon.Hi);
	}
	
	public static void SaveToPlayerPref()
	{
		string jsonString = JsonConvert.SerializeObject(Instance.m_data);
		PlayerPrefs.SetString("RecentItem", jsonString);
	}
	
	public static List<DecorationID> RecentDecorationItem
	{
		get
		{
			// Covers stored JSON that lacked this field.
			if(Instance.m_data.RecentDecoration == null)
				Instance.m_data.RecentDecoration = new List<DecorationID>();
			
			return Instance.m_data.RecentDecoration;
		}
	}
	
	public static void UpdateRecentDecorationItem(DecorationID newRecentItem)
	{
		if(RecentDecorationItem.Contains(newRecentItem))
		{
			Instance.m_data.RecentDecoration.Remove(newRecentItem);
		}
		
		if(Instance.m_data.RecentDecoration.Count == 9)
		{
			Instance.m_data.RecentDecoration.RemoveAt(0);
		}
		
		Instance.m_data.RecentDecoration.Add(newRecentItem);
	}
	
	public static List<Emoticon> RecentEmoticonItem
	{
		get
		{
			if(Instance.m_data.RecentEmoticon == null)
				Instance.m_data.RecentEmoticon = new List<Emoticon>();
			
			return Instance.m_data.RecentEmoticon;
		}
	}
	
	public static void UpdateRecentEmoticonItem(Emoticon newEmoticonItem)
	{
		if(RecentEmoticonItem.Contains(newEmoticonItem))
		{
			Instance.m_data.RecentEmoticon.Remove(newEmoticonItem);
		}
		
		// Uses the same scheme capped at five. Since the defaults hold five entries, adding a new
		// emoticon evicts the first default, ThumbsUp.
		if(Instance.m_data.RecentEmoticon.Count == 5)
		{
			Instance.m_data.RecentEmoticon.RemoveAt(0);
		}
		
		Instance.m_data.RecentEmoticon.Add(newEmoticonItem);
	}
	
}
