// Part of the stand-in for the Unity engine: Resources and asset types (TextAsset, Texture2D, Sprite, AudioClip, Material, Shader).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	// Text assets are read from Assets/Resources/<path>.txt|.json|.bytes; other assets are blank placeholders
	// named after the path's last part; a prefab is a placeholder GameObject (see Placeholders).
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExts = { ".txt", ".json", ".bytes", ".xml", ".csv" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string file = Path.Combine(Application.dataPath, "Resources", path);
			string text = TextFile(file);
			if (type == typeof(Object))
				type = text != null ? typeof(TextAsset) : path.StartsWith("Images/") ? typeof(Texture2D) : typeof(GameObject);
			bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			string key = (prefab ? "GameObject" : type.FullName) + ":" + path;
			if (!cache.TryGetValue(key, out Object o) || o.destroyed)
			{
				string name = path.Substring(path.LastIndexOf('/') + 1);
				if (prefab) o = Placeholders.BuildPrefab(name);
				else if (type == typeof(TextAsset)) o = text == null ? null : new TextAsset(File.ReadAllBytes(text)) { _name = name };
				else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = Placeholders.BuildScriptable(type, name);
				else if (type == typeof(Sprite)) o = new Sprite(Texture(file, name)) { _name = name };
				else if (type == typeof(Texture) || type == typeof(Texture2D)) o = Texture(file, name);
				else { o = (Object)Activator.CreateInstance(type, true); o._name = name; }
				cache[key] = o;
			}
			if (prefab && type != typeof(GameObject)) return ((GameObject)o).GetComponent(type);
			return o;
		}

		// A folder gives one asset per file; otherwise SceneData "count" for the path (a sprite sheet), else one.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var r = new List<T>();
			string dir = Path.Combine(Application.dataPath, "Resources", path);
			if (Directory.Exists(dir))
			{
				var names = new SortedSet<string>();
				foreach (string f in Directory.GetFiles(dir)) if (!f.EndsWith(".meta")) names.Add(Path.GetFileNameWithoutExtension(f));
				foreach (string n in names) { T t = Load<T>(path + "/" + n); if (t != null) r.Add(t); }
				return r.ToArray();
			}
			int count = Placeholders.Count(path);
			if (count < 0) { T one = Load<T>(path); return one == null ? new T[0] : new[] { one }; }
			for (int i = 0; i < count; i++) r.Add(Load<T>(path + "_" + i));
			return r.ToArray();
		}

		static string TextFile(string file)
		{
			foreach (string e in textExts) if (File.Exists(file + e)) return file + e;
			return null;
		}

		static Texture2D Texture(string file, string name)
		{
			var t = new Texture2D(1, 1) { _name = name };
			foreach (string e in new[] { ".png", ".jpg", ".jpeg" })
				if (File.Exists(file + e)) { t.LoadImage(File.ReadAllBytes(file + e)); break; }
			return t;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
	}

	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object
	{
		internal int w = 1, h = 1;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	// Pixels are kept for SetPixels/GetPixels; LoadImage reads the size from the PNG/JPEG header and keeps the
	// file bytes (pixels of a loaded image are not decoded).
	public class Texture2D : Texture
	{
		Color[] pixels;
		byte[] encoded;

		public Texture2D(int width, int height) { w = Math.Max(1, width); h = Math.Max(1, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		Color[] Pixels { get { return pixels ?? (pixels = new Color[w * h]); } }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) Array.Copy(Pixels, (y + j) * w + x, r, j * blockWidth, blockWidth);
			return r;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != w * h) throw new ArgumentException("Array size must be at least width*height");
			pixels = (Color[])colors.Clone(); encoded = null;
		}
		public bool Resize(int width, int height) { w = width; h = height; pixels = null; encoded = null; return true; }
		/// <summary>
		/// Does nothing here; in Unity, Apply uploads the pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }

		public bool LoadImage(byte[] data)
		{
			if (data == null || !ImageSize(data, out int iw, out int ih)) return false;
			w = iw; h = ih; pixels = null; encoded = (byte[])data.Clone();
			return true;
		}

		// Gives back the loaded file when the texture still holds it, else encodes the pixels (as PNG).
		public byte[] EncodeToJPG(int quality) { return encoded != null ? (byte[])encoded.Clone() : EncodeToPNG(); }
		public byte[] EncodeToPNG()
		{
			// A texture loaded from a JPEG has no decoded pixels, so it encodes as a blank PNG of
			// the image's size; Unity would encode its real pixels.
			if (encoded != null && encoded.Length > 8 && encoded[0] == 0x89) return (byte[])encoded.Clone();
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = Pixels[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var ihdr = new byte[13];
			BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BE(b, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			BE(b, 8 + data.Length, (int)~crc);
			s.Write(b);
		}

		internal static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return width > 0 && height > 0;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			for (int i = 2; i + 9 < d.Length;)
			{
				if (d[i] != 0xFF) { i++; continue; }
				int m = d[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					height = d[i + 5] << 8 | d[i + 6];
					width = d[i + 7] << 8 | d[i + 8];
					return width > 0 && height > 0;
				}
				if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
				i += 2 + (d[i + 2] << 8 | d[i + 3]);
			}
			return false;
		}
	}

	public class Sprite : Object
	{
		Sprite() : this(new Texture2D(1, 1)) { }
		internal Sprite(Texture2D texture) { this.texture = texture; }
		public Texture2D texture { get; private set; }
		/// <summary>
		/// Always the whole texture here, since every Sprite in this stub wraps a full texture; in
		/// Unity a sprite can cover only part of its texture.
		/// </summary>
		public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Always 0 here; Unity gives the clip's length in seconds.
		/// </summary>
		public float length { get { return 0; } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			// Any name gives a shader here; Unity's Shader.Find returns null for a name it cannot
			// find.
			if (!shaders.TryGetValue(name, out Shader s) || s.destroyed) shaders[name] = s = new Shader { _name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Material() { }
		/// <summary>
		/// The shader argument is not kept, unlike Unity, where the material uses it.
		/// </summary>
		public Material(Shader shader) { _name = ""; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
	}
}
