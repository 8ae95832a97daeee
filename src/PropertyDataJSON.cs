/*
 * Parses a JSON text asset into a list of property records, each pairing a typed price with bonus
 * coins, an image code and a use-day count. The list can be serialized back to PropertyData.txt
 * under Resources/JSON Data/PreData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class PropertyData
{
	public int PropertyID;
	public string ItemID;
	public PropertyCategory PropertyType;
	public int BonusCoin;
	public int Price;
	public PriceTagType PriceType;
	public int ImageCode;
	public int UseDay;
}

public class PropertyDataJSON : MonoBehaviour 
{
	public TextAsset JSONFile;
	public List<PropertyData> Data;
	private string JSONName = "PropertyData";
	
	public void LoadJSON(TextAsset ta)
	{
		Data = JsonConvert.DeserializeObject<List<PropertyData>>(ta.text);
	}
	
	public void CreateJSON()
	{
		string str = JsonConvert.SerializeObject(Data);
		string path = Application.dataPath + "/Resources/JSON Data/PreData/" + JSONName + ".txt";
		
		System.IO.File.WriteAllText(path, str);
	}
}
