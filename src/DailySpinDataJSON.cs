/*
 * Defines prize records and collects several prize lists, one per loaded text asset, into a nested
 * list that is written out as a single JSON file.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class PrizeData
{
	public int number;
	public string Name;
	public string ImageName;
	public string propertyImage;
	public int value;
}
public class DailySpinDataJSON : MonoBehaviour 
{
	public TextAsset JSONFile;
	private string JSONName = "PrizeList0";
	public List<List<PrizeData>> Data = new List<List<PrizeData>>();
	public int listNumber = 1;
	
	
	/// <summary>
	/// Appends rather than replaces, so each call adds another inner list.
	/// </summary>
	public void LoadJSON(TextAsset ta)
	{
		List<PrizeData> list = JsonConvert.DeserializeObject<List<PrizeData>>(ta.text);
		Data.Add (list);
	}
	
	public void CreateJSON()
	{
		string str = JsonConvert.SerializeObject(Data);

		// With listNumber 1 the file name becomes PrizeList01.txt.
		string path = Application.dataPath + "/Resources/JSON Data/PreData/" + JSONName + listNumber + ".txt";
		
		System.IO.File.WriteAllText(path, str);
	}
}
