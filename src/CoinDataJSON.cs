/*
 * Parses a JSON text asset into a list of CoinData and can serialize that list back to
 * CoinData.txt under Resources/JSON Data/PreData in the data path.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class CoinDataJSON : MonoBehaviour 
{
	public TextAsset JSONFile;
	public List<CoinData> Data;
	private string JSONName = "CoinData";
	
	public void LoadJSON(TextAsset textAsset)
	{
		Data = JsonConvert.DeserializeObject<List<CoinData>>(textAsset.text);
	}
	
	public void CreateJSON()
	{
		string str = JsonConvert.SerializeObject(Data);
		string path = Application.dataPath + "/Resources/JSON Data/PreData/" + JSONName + ".txt";
		
		System.IO.File.WriteAllText(path, str);
	}
}
