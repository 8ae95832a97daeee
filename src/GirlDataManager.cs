using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Girl table from JSON Data/PreData/GirlData, keyed by GirlID; loaded on first use or by LoadData.
/// </summary>
public static class GirlDataManager
{
	static Dictionary<CapsaGirl, GirlData> m_data;

	public static Dictionary<CapsaGirl, GirlData> Data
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
		TextAsset jsonFile = Resources.Load("JSON Data/PreData/GirlData") as TextAsset;
		List<GirlData> list = JsonConvert.DeserializeObject<List<GirlData>>(jsonFile.text);

		m_data = new Dictionary<CapsaGirl, GirlData>();
		for (int i = 0; i < list.Count; i++)
		{
			m_data.Add(list[i].GirlID, list[i]);
		}
	}
}
