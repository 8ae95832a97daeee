using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Property table from JSON Data/PreData/PropertyData, keyed by PropertyID; loaded on first use or by LoadData.
/// </summary>
public static class PropertyDataManager
{
	static Dictionary<int, PropertyData> m_data;

	public static Dictionary<int, PropertyData> Data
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
		TextAsset jsonFile = Resources.Load("JSON Data/PreData/PropertyData") as TextAsset;
		List<PropertyData> list = JsonConvert.DeserializeObject<List<PropertyData>>(jsonFile.text);

		m_data = new Dictionary<int, PropertyData>();
		for (int i = 0; i < list.Count; i++)
		{
			m_data.Add(list[i].PropertyID, list[i]);
		}
	}
}
