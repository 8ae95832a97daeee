using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Diamond products from DiamondDataJSON.FILE_PATH, keyed by ID (the store SKU) in file order;
/// loaded on first use or by LoadData.
/// </summary>
public static class DiamondDataManager
{
	static Dictionary<string, DiamondData> m_data;

	public static Dictionary<string, DiamondData> data
	{
		get
		{
			if (m_data == null)
				LoadData();

			return m_data;
		}
	}

	public static void LoadData()
	{
		TextAsset jsonFile = Resources.Load(DiamondDataJSON.FILE_PATH) as TextAsset;
		List<DiamondData> list = JsonConvert.DeserializeObject<List<DiamondData>>(jsonFile.text);

		m_data = new Dictionary<string, DiamondData>();
		for (int i = 0; i < list.Count; i++)
		{
			m_data.Add(list[i].ID, list[i]);
		}
	}
}
