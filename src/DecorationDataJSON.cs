/*
 * Parses a JSON text asset into a list of decoration records, each with an ID, category and price,
 * and can serialize that list back to DecorationData.txt under Resources/JSON Data/PreData in the
 * data path.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class DecorationData
{
	public DecorationID ID;
	public DecorationCategory Category;
	public int Price;
}

public class DecorationDataJSON : MonoBehaviour 
{
	public TextAsset JSONFile;
	public List<DecorationData> Data;
	private string JSONName = "DecorationData";
	
	public void LoadJSON(TextAsset ta)
	{
		Data = JsonConvert.DeserializeObject<List<DecorationData>>(ta.text);
	}
	
	public void CreateJSON()
	{
		string str = JsonConvert.SerializeObject(Data);

		string path = Application.dataPath + "/Resources/JSON Data/PreData/" + JSONName + ".txt";
		
		System.IO.File.WriteAllText(path, str);
	}
}
