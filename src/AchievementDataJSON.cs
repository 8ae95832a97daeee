/*
 * Defines achievement records, each with a category, an ID, a value and a list of typed rewards. A
 * component loads these records from a JSON TextAsset or writes them back into the same resource
 * file that AchievementDataManager reads.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;

[System.Serializable]
public class AchievementData
{
	public AchievementCategory Category;

	public int AchievementID;
	
	public int AchievementValue;
	
	public List<RewardData> Rewards;
	
	/// <summary>
	/// The constructor leaves AchievementValue at 0, so it has to be set separately when entries
	/// are built in code.
	/// </summary>
	public AchievementData(AchievementCategory cat, int id, List<RewardData> rwData)
	{
		Category = cat;
		AchievementID = id;
		Rewards = rwData;
	}
}

[System.Serializable]
public class RewardData
{
	public GiftType RewardType;
	
	public int RewardValue;

	public RewardData()
	{
		
	}
	
}

public class AchievementDataJSON : MonoBehaviour {
	
	public TextAsset JSONFile;
	public List<AchievementData> Data;  
	
	private string JSONName = "AchievementData";
	
	public void LoadJSON(TextAsset ta)
	{
		Data = JsonConvert.DeserializeObject<List<AchievementData>>(ta.text);
	} 
	
	public void CreateJSON()
	{
		// The enum fields Category and RewardType are written as numbers, since no string-enum
		// converter is passed to the serializer.
		string Json = JsonConvert.SerializeObject (Data);
		
		string filepath = Application.dataPath + "/Resources/JSON Data/PreData/" + JSONName + ".txt";
		
		File.WriteAllText(filepath,Json);
	}
	
	
}
