/*
 * Loads diamond voucher records from a JSON text asset and can write them back as JSON to
 * DiamondVoucherData.txt under Resources in the data path.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class DiamondVoucherData
{
	public VoucherType type;
	public int diamonds;
	public int price;
}

public class DiamondVoucherDataJSON : MonoBehaviour 
{
	/// <summary>
	/// This is a Resources-relative path without an extension, while Create writes to the same
	/// location with .txt appended.
	/// </summary>
	public const string FILE_PATH = "JSON Data/PreData/DiamondVoucherData";
	public TextAsset jsonFile;
	public List<DiamondVoucherData> data;
	
	public void Load(TextAsset textAsset)
	{
		data = JsonConvert.DeserializeObject<List<DiamondVoucherData>>(textAsset.text);
	}
	
	public void Create()
	{
		string str = JsonConvert.SerializeObject(data);
		string path = Application.dataPath + "/Resources/JSON Data/PreData/DiamondVoucherData.txt";
		
		System.IO.File.WriteAllText(path, str);
	}
}
