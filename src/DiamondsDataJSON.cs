/*
 * Loads diamond pack records from a JSON text asset and writes them back to DiamondData.txt, where
 * each record keeps one price per language.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class DiamondData
{
	public string ID;
	public bool isSpecialOffer;
	public int diamonds;
	public int bonusCoins;
	public float[] prices;

	public float price
	{
		get
		{
			// Reading ActiveLanguages may create the string manager and load its data. An index
			// outside prices, for example 3 when there are two entries, yields 0.
			int index = (int)StringDataManager.ActiveLanguages;
			if (index < 0 || index >= prices.Length)
				return 0.0f;

			return prices[(int)StringDataManager.ActiveLanguages];
		}
	}
}

public class DiamondDataJSON : MonoBehaviour 
{
	public const string FILE_PATH = "JSON Data/PreData/DiamondData";
	public TextAsset jsonFile;
	public List<DiamondData> data;
	
	public void Load(TextAsset textAsset)
	{
		data = JsonConvert.DeserializeObject<List<DiamondData>>(textAsset.text);
	}
	
	public void Create()
	{
		string str = JsonConvert.SerializeObject(data);
		string path = Application.dataPath + "/Resources/JSON Data/PreData/DiamondData.txt";
		
		System.IO.File.WriteAllText(path, str);
	}
}
