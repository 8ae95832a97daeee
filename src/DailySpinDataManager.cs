using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Daily spin prize lists, one inner list per file (PrizeList01..03), indexed by spin day 0..2.
/// </summary>
public static class DailySpinDataManager
{
	static List<List<PrizeData>> m_data;

	public static List<List<PrizeData>> Data
	{
		get
		{
			if (m_data == null)
				LoadData();

			return m_data;
		}
	}

	/// <summary>
	/// Replaces the lists with PrizeList01 to PrizeList03.
	/// </summary>
	public static void LoadData()
	{
		m_data = new List<List<PrizeData>>();
		for (int i = 1; i <= 3; i++)
		{
			LoadData("PrizeList0" + i);
		}
	}

	/// <summary>
	/// Appends the list in one file.
	/// </summary>
	public static void LoadData(string fileName)
	{
		if (m_data == null)
			m_data = new List<List<PrizeData>>();

		TextAsset jsonFile = Resources.Load("JSON Data/PreData/" + fileName) as TextAsset;
		m_data.Add(JsonConvert.DeserializeObject<List<PrizeData>>(jsonFile.text));
	}
}
