using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Decoration table from JSON Data/PreData/DecorationData, keyed by ID; loaded on first use or by LoadData.
/// </summary>
public static class DecorationDataManager
{
	static Dictionary<DecorationID, DecorationData> m_data;

	public static Dictionary<DecorationID, DecorationData> Data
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
		TextAsset jsonFile = Resources.Load("JSON Data/PreData/DecorationData") as TextAsset;
		List<DecorationData> list = JsonConvert.DeserializeObject<List<DecorationData>>(jsonFile.text);

		m_data = new Dictionary<DecorationID, DecorationData>();
		for (int i = 0; i < list.Count; i++)
		{
			m_data.Add(list[i].ID, list[i]);
		}
	}
}
