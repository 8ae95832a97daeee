// Part of the stand-in for the Unity engine: WWW (real HTTP on a background task) and WWWForm.
// Environment: GAME_SERVER_URL (e.g. http://127.0.0.1:5080) sends every http(s) request to that server instead,
// keeping the path and query and adding the header X-Original-Host: <original host>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		internal static int inFlight;
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		string err;
		byte[] data = new byte[0];
		Dictionary<string, string> respHeaders = new Dictionary<string, string>();
		Texture2D tex;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			byte[] post = form == null ? null : form.data;
			Interlocked.Increment(ref inFlight);
			Task.Run(() => Fetch(url, post));
		}

		// Set last by the background task; everything else is read on the main thread after isDone.
		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] d = bytes;
				int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(d, skip, d.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return done ? respHeaders : new Dictionary<string, string>(); } }
		// Sized from the PNG/JPEG header of the download (pixels are not decoded).
		public Texture2D texture
		{
			get
			{
				if (!done) return new Texture2D(2, 2);
				if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(data); }
				return tex;
			}
		}
		public void Dispose() { }

		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

		async Task Fetch(string url, byte[] post)
		{
			try
			{
				Uri u = new Uri(url);
				if (u.IsFile) { data = File.ReadAllBytes(u.LocalPath); return; }
				string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				Uri target = string.IsNullOrEmpty(server) ? u : new Uri(server.TrimEnd('/') + u.PathAndQuery);
				var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (!string.IsNullOrEmpty(server)) req.Headers.TryAddWithoutValidation("X-Original-Host", u.Host);
				if (post != null)
				{
					req.Content = new ByteArrayContent(post);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage resp = await client.SendAsync(req))
				{
					data = await resp.Content.ReadAsByteArrayAsync();
					var hs = new Dictionary<string, string> { ["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase };
					foreach (var h in resp.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in resp.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					respHeaders = hs;
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
			finally { Interlocked.Decrement(ref inFlight); done = true; }
		}
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value) { fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value ?? "")); }

		// urlencoded
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}
}
