// Stand-in for the Facebook SDK for Unity 6.x: FB, FBResult, FacebookDelegate, Facebook.HttpMethod and
// Facebook.MiniJSON.Json. It signs in the one account named by the environment variable
//   FACEBOOK_ACCOUNT = "id:first_name:last_name:gender"      e.g. "1234567890:Jane:Doe:female"
// and answers a login as cancelled by the user when it is unset or empty (malformed: an error). Its friends
// who play the game are named by FACEBOOK_FRIENDS = "id:first_name:last_name:gender[,...]" (unset: none).
// Graph queries are answered from that account ("/me?fields=..." and "?id=<id>"); token_for_business
// is derived from the id and the access token is new for each login. Every answer comes later
// through Engine.Post, never inside the call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	internal FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	// id, first_name, last_name, gender of the signed-in account; null when nobody is signed in.
	static string[] account;
	// id, first_name, last_name, gender of each of its friends who play.
	static string[][] friends;
	static int lastId;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get { return account != null; } }
	public static string AccessToken { get; private set; } = "";

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		Engine.Post(() => {
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		});
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Engine.Post(() => {
			string setting = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT");
			if (string.IsNullOrEmpty(setting)) {
				Answer(callback, "{\"cancelled\":true}", null);
				return;
			}
			string[] parts = setting.Split(':');
			if (parts.Length != 4) {
				Answer(callback, null, "FACEBOOK_ACCOUNT is not id:first_name:last_name:gender");
				return;
			}
			friends = (Environment.GetEnvironmentVariable("FACEBOOK_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(':')).ToArray();
			if (friends.Any(f => f.Length != 4)) {
				Answer(callback, null, "FACEBOOK_FRIENDS is not id:first_name:last_name:gender[,...]");
				return;
			}
			account = parts;
			AccessToken = Guid.NewGuid().ToString("N");
			Answer(callback, JsonConvert.SerializeObject(new { user_id = account[0], access_token = AccessToken }), null);
		});
	}

	public static void Logout()
	{
		account = null;
		AccessToken = "";
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Engine.Post(() => {
			if (!IsLoggedIn) {
				Answer(callback, null, "An active access token must be used to query information about the current user.");
				return;
			}
			string[] parts = query.TrimStart('/').Split('?');
			Dictionary<string, string> args = (parts.Length > 1 ? parts[1] : "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(a => a.Split('=')).ToDictionary(a => a[0], a => a.Length > 1 ? Uri.UnescapeDataString(a[1]) : "");
			string id = parts[0] == "me" ? account[0] : parts[0] == "" && args.ContainsKey("id") ? args["id"] : parts[0];
			if (id != account[0]) {
				Answer(callback, null, "Unsupported get request. Object with ID '" + id + "' does not exist");
				return;
			}
			Dictionary<string, object> reply = new Dictionary<string, object>();
			foreach (string field in (args.ContainsKey("fields") ? args["fields"] : "id,name").Split(',')) {
				object value = Field(field);
				if (value == null) {
					Answer(callback, null, "(#100) Tried accessing nonexisting field (" + field + ")");
					return;
				}
				reply[field] = value;
			}
			Answer(callback, JsonConvert.SerializeObject(reply), null);
		});
	}

	static object Field(string name)
	{
		switch (name) {
		case "id": return account[0];
		case "first_name": return account[1];
		case "last_name": return account[2];
		case "name": return account[1] + " " + account[2];
		case "gender": return account[3];
		case "token_for_business": return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(account[0]))).Substring(0, 24).ToLowerInvariant();
		case "friends": return new { data = friends.Select(f => new { id = f[0], name = f[1] + " " + f[2] }) };
		default: return null;
		}
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Debug.Log("FB.AppRequest \"" + message + "\" to " + (to == null ? "" : string.Join(",", to)));
		Engine.Post(() => {
			if (!IsLoggedIn)
				Answer(callback, null, "The user is not logged in");
			else if (to == null || to.Length == 0)
				Answer(callback, "{\"cancelled\":true}", null);
			else
				Answer(callback, JsonConvert.SerializeObject(new { request = (++lastId).ToString(), to = to }), null);
		});
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Debug.Log("FB.Feed " + linkName + ": " + linkDescription + " " + link);
		Engine.Post(() => {
			if (!IsLoggedIn)
				Answer(callback, null, "The user is not logged in");
			else
				Answer(callback, JsonConvert.SerializeObject(new { id = account[0] + "_" + ++lastId }), null);
		});
	}

	static void Answer(FacebookDelegate callback, string text, string error)
	{
		if (callback != null)
			callback(new FBResult(text, error));
	}
}

namespace Facebook
{
	public enum HttpMethod { GET }
}

namespace Facebook.Unity
{
	// src only imports this namespace (the SDK 7 one); nothing in it is used.
	static class Unused { }
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string, object>, arrays List<object>, whole numbers long and other
		// numbers double, as MiniJSON gives them.
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			return Plain(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
		}

		static object Plain(JToken t)
		{
			switch (t.Type) {
			case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
			case JTokenType.Array: return t.Select(Plain).ToList();
			case JTokenType.Integer: return t.Value<long>();
			case JTokenType.Float: return t.Value<double>();
			default: return ((JValue)t).Value;
			}
		}
	}
}
