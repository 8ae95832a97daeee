/*
 * Holds a list of ability records. LoadJSON replaces the whole list from a JSON TextAsset.
 * CreateJSON writes the list back as AbilityData.txt under Resources/JSON Data/PreData, where
 * Resources.Load can find it by path without the extension.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;

[System.Serializable]
public class AbilityData
{
	public int AbilityID;
	
	public string AbilityName;
	
	public string AbilityDescription;
}

public class AbilityDataJSON : MonoBehaviour {
	
	public TextAsset JSONFile;
	public List<AbilityData> Data;  
	
	private string JSONName = "AbilityData";
	
	public void LoadJSON(TextAsset ta)
	{
		Data = JsonConvert.DeserializeObject<List<AbilityData>>(ta.text);
	} 
	
	public void CreateJSON()
	{
		string Json = JsonConvert.SerializeObject (Data);
		
		// The PreData folder must already exist, because File.WriteAllText creates or overwrites
		// the file but not missing directories.
		string filepath = Application.dataPath + "/Resources/JSON Data/PreData/" + JSONName + ".txt";
		
		File.WriteAllText(filepath,Json);
	}
	
	
}
