/*
 * Parses a JSON text asset into a list of girl records, each holding name strings, ability values,
 * a duration, bonus coins and a typed price. CreateJSON serializes the list and builds a path
 * under Resources/JSON Data/PreData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;


[System.Serializable]
public class GirlData
{
	public CapsaGirl GirlID;
	public List<string> Name;
	public List<int> Abilities;
	public int Duration;
	public int BonusCoin;
	public int Price;
	public PriceTagType PriceType;
}
public class GirlDataJSON : MonoBehaviour 
{
	public TextAsset JSONFile;
	public List<GirlData> Data;
	private string JSONName = "GirlData";
	
	public void LoadJSON(TextAsset ta)
	{
		Data = JsonConvert.DeserializeObject<List<GirlData>>(ta.text);
	}
	
	public void CreateJSON()
	{
		string str = JsonConvert.SerializeObject(Data);
		string path = Application.dataPath + "/Resources/JSON Data/PreData/" + JSONName + ".txt";
	}
}
