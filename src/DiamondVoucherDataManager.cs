using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Voucher top-up rows from DiamondVoucherDataJSON.FILE_PATH, loaded on first use.
/// </summary>
public static class DiamondVoucherDataManager
{
	static List<DiamondVoucherData> m_data;

	public static DiamondVoucherData[] GetDatas(VoucherType type)
	{
		if (m_data == null)
		{
			TextAsset jsonFile = Resources.Load(DiamondVoucherDataJSON.FILE_PATH) as TextAsset;
			m_data = JsonConvert.DeserializeObject<List<DiamondVoucherData>>(jsonFile.text);
		}

		return m_data.FindAll(d => d.type == type).ToArray();
	}
}
