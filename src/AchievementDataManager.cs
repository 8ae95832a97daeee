/*
 * Loads achievement records from the AchievementData resource into a dictionary keyed by
 * AchievementID and exposes it through the static Data property. The first access to Data or
 * LoadData creates the hidden instance, which loads once. LoadData always reads the file again and
 * swaps in a new dictionary, so earlier references to Data keep the old one.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class AchievementDataManager : MonoBehaviour
{	
	#region constructor
	static AchievementDataManager m_instance;
	
	static AchievementDataManager Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = new AchievementDataManager();
				
				m_instance._loadData();
			}
			
			return m_instance;
		}
	}
	#endregion
	
	public static Dictionary<int, AchievementData> Data
	{
		get
		{
			return Instance.m_data;
		}
	}
	
	public static void LoadData()
	{
		Instance._loadData();
	}
	
	void _loadData()
	{
		// The text asset must exist under Resources at this path, because its text is read without
		// a check.
		TextAsset jsonFile = Resources.Load ("JSON Data/PreData/AchievementData") as TextAsset;
		
		m_data = new Dictionary<int, AchievementData>();
		
		List<AchievementData> achievementDataList = JsonConvert.DeserializeObject<List<AchievementData>>(jsonFile.text);
		
		for(int i = 0 ; i < achievementDataList.Count ; i++)
		{
			AchievementData achievement = achievementDataList[i];
			// Dictionary.Add throws on a repeated AchievementID, so IDs in the JSON must be
			// unique.
			m_data.Add( achievement.AchievementID, achievement);
		}
	}
	
	Dictionary<int, AchievementData> m_data = null;
}
