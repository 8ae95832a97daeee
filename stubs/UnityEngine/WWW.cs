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

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref inFlight);
			Task.Run(() => Fetch(url, postData, headers));
		}

		public string url { get; private set; }
		// Set last by the background task; everything else is read on the main thread after isDone.
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1 : 0; } }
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

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

		async Task Fetch(string url, byte[] post, Dictionary<string, string> headers)
		{
			try
			{
				Uri u = new Uri(url);
				if (u.IsFile) { data = File.ReadAllBytes(u.LocalPath); return; }
				string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				Uri target = string.IsNullOrEmpty(server) ? u : new Uri(server.TrimEnd('/') + u.PathAndQuery);
				var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (!string.IsNullOrEmpty(server)) req.Headers.TryAddWithoutValidation("X-Original-Host", u.Host);
				string contentType = "application/x-www-form-urlencoded";
				if (headers != null)
					foreach (var h in headers)
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				if (post != null)
				{
					req.Content = new ByteArrayContent(post);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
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
		readonly List<(string name, byte[] value, string file, string mime)> fields = new List<(string, byte[], string, string)>();
		readonly string boundary = "----form" + Guid.NewGuid().ToString("N");
		bool binary;

		public void AddField(string fieldName, string value) { fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			binary = true;
			fields.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		// urlencoded unless binary data was added, then multipart/form-data.
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { ["Content-Type"] = binary ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" }; }
		}
		public byte[] data
		{
			get
			{
				var s = new MemoryStream();
				void W(string t) { byte[] b = Encoding.UTF8.GetBytes(t); s.Write(b, 0, b.Length); }
				for (int i = 0; i < fields.Count; i++)
				{
					var f = fields[i];
					if (!binary) { W((i > 0 ? "&" : "") + WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.value))); continue; }
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
					W(f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n" : "\r\n\r\n");
					s.Write(f.value, 0, f.value.Length);
					W("\r\n");
				}
				if (binary) W("--" + boundary + "--\r\n");
				return s.ToArray();
			}
		}
	}
}
