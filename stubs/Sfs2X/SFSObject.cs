// Stands in for the SmartFox 2X client's SFSObject: a map of typed values.
// A missing key reads as the type's default; a key holding another type throws InvalidCastException.
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool GetBool(string key);
		int GetInt(string key);
		long GetLong(string key);
		string GetUtfString(string key);
		int[] GetIntArray(string key);
		string[] GetUtfStringArray(string key);
		ISFSObject GetSFSObject(string key);
		void PutBool(string key, bool val);
		void PutInt(string key, int val);
		void PutLong(string key, long val);
		void PutUtfString(string key, string val);
	}

	public class SFSObject : ISFSObject
	{
		internal readonly Dictionary<string, object> data = new Dictionary<string, object>();

		T Get<T>(string key)
		{
			object v;
			return data.TryGetValue(key, out v) ? (T)v : default(T);
		}

		public bool ContainsKey(string key) { return data.ContainsKey(key); }
		public int Size() { return data.Count; }
		public bool GetBool(string key) { return Get<bool>(key); }
		public int GetInt(string key) { return Get<int>(key); }
		public long GetLong(string key) { return Get<long>(key); }
		public string GetUtfString(string key) { return Get<string>(key); }
		public int[] GetIntArray(string key) { return Get<int[]>(key); }
		public string[] GetUtfStringArray(string key) { return Get<string[]>(key); }
		public ISFSObject GetSFSObject(string key) { return Get<SFSObject>(key); }
		public void PutBool(string key, bool val) { data[key] = val; }
		public void PutInt(string key, int val) { data[key] = val; }
		public void PutLong(string key, long val) { data[key] = val; }
		public void PutUtfString(string key, string val) { data[key] = val; }
		public void PutIntArray(string key, int[] val) { data[key] = val; }
		public void PutUtfStringArray(string key, string[] val) { data[key] = val; }
		/// <summary>
		/// An ISFSObject that is not an SFSObject throws InvalidCastException here, whereas
		/// SmartFox stores any ISFSObject.
		/// </summary>
		public void PutSFSObject(string key, ISFSObject val) { data[key] = (SFSObject)val; }
	}
}
