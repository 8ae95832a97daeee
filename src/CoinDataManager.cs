using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Coin table from JSON Data/PreData/CoinData, keyed by ID; loaded on first use or by LoadData.
/// </summary>
public static class CoinDataManager
{
	static Dictionary<int, CoinData> m_data;

	public static Dictionary<int, CoinData> Data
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
		TextAsset jsonFile = Resources.Load("JSON Data/PreData/CoinData") as TextAsset;
		List<CoinData> list = JsonConvert.DeserializeObject<List<CoinData>>(jsonFile.text);

		m_data = new Dictionary<int, CoinData>();
		for (int i = 0; i < list.Count; i++)
		{
			m_data.Add(list[i].ID, list[i]);
		}
	}
}
