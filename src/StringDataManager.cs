/*
 * Holds localized strings for one language as category-to-key-to-text maps behind a lazily created
 * singleton. Category names come from a JSON list resource, and each category's strings come from
 * a per-language resource file. Setting ActiveLanguages reloads every map, and GetString and
 * GetCategory read the current maps.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class StringDataManager 
{
	static StringDataManager m_instance;
	
	Dictionary<string, Dictionary<string, string>> Categories;
	private Languages m_activeLanguages = Languages.KR;
	
	private static StringDataManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new StringDataManager();
				// The instance is assigned first, so the setter's own Instance access returns it
				// instead of recursing. This line also triggers the initial Korean load.
				ActiveLanguages = Languages.KR;
			}
			
			return m_instance;
		}
	}
	
	public static Languages ActiveLanguages
	{
		get
		{
			return Instance.m_activeLanguages;
		}
		set
		{
			Instance.m_activeLanguages = value;
			Instance.loadData(value);
		}
	}
	
	public static string GetString(string Category, string Key)
	{
		// Both values are upper-cased, so a lookup matches only keys that are stored in upper
		// case. A missing category or key returns null.
		Category = Category.ToUpper();
		Key = Key.ToUpper();
		
		if(Instance.Categories.ContainsKey(Category))
		{
			if(Instance.Categories[Category].ContainsKey(Key))
				return Instance.Categories[Category][Key];
			else
				return null;
		}
		else
			return null;
	}
	
	public static Dictionary<string, string> GetCategory(string Category)
	{
		return Instance.Categories[Category.ToUpper()];
	}
	
	void loadData(Languages languages)
	{
		// Loading Data
		TextAsset text = Resources.Load<TextAsset>("JSON Data/String/StringCategories");
		List<string> category = JsonConvert.DeserializeObject<List<string>>(text.text);
		
		Categories = new Dictionary<string, Dictionary<string, string>>();
		
		for (int i=0; i < category.Count; ++i)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			string path = "JSON Data/String/" + languages.ToString() + "/" + category[i] + "_" + languages.ToString();
			
			text = Resources.Load<TextAsset>(path);
			if (text != null)
			{
				data = JsonConvert.DeserializeObject<Dictionary<string, string>>(text.text);
				Categories.Add (category[i], data);
			}
		}	
	}
	
	public static void LoadsData()
	{
		Instance.loadData(Languages.EN);
	}
}
