// Stand-in for the engine: Resources reads the blank placeholders under Application.dataPath/Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text => Encoding.UTF8.GetString(m_bytes);
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<string, Sprite[]> s_sheets = new Dictionary<string, Sprite[]>();
		static readonly string[] s_anyOrder = { ".prefab", ".png", ".jpg", ".wav", ".ogg", ".mp3", ".mat", ".txt", ".bytes", ".json" };

		static string Root => Path.Combine(Application.dataPath, "Resources");

		static string[] Extensions(Type t)
		{
			if (typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite))
				return new[] { ".png", ".jpg" };
			if (t == typeof(AudioClip))
				return new[] { ".wav", ".ogg", ".mp3" };
			if (t == typeof(Material))
				return new[] { ".mat" };
			if (t == typeof(TextAsset))
				return new[] { ".txt", ".bytes", ".json" };
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				return new[] { ".prefab" };
			return s_anyOrder;
		}

		static string FindFile(string path, Type t)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir))
				return null;
			foreach (string ext in Extensions(t))
				if (File.Exists(Path.Combine(dir, file + ext)))
					return Path.Combine(dir, file + ext);
			return null;
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		static Object Load(string path, Type type)
		{
			if (s_cache.TryGetValue((path, type), out Object cached) && cached != null)
				return cached;
			string file = FindFile(path, type);
			if (file == null)
				return null;
			Object o = LoadFile(path, file, type);
			if (o != null)
				s_cache[(path, type)] = o;
			return o;
		}

		static Object LoadFile(string path, string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
			Object o;
			switch (ext)
			{
				case ".png":
				case ".jpg":
					if (type == typeof(Sprite))
					{
						Sprite[] sheet = Sheet(path, file);
						return sheet.Length > 0 ? sheet[0] : null;
					}
					o = LoadTexture(path, file);
					break;
				case ".wav":
				case ".ogg":
				case ".mp3":
					// Length is read only from WAV headers, so an OGG or MP3 clip gets length 0
					// here, unlike Unity, which gives its real duration.
					o = new AudioClip { m_length = WavLength(file) };
					break;
				case ".mat":
					// The file's content is ignored and a plain Standard-shader material is
					// returned, unlike Unity, which loads the saved material's settings.
					o = new Material(Shader.Find("Standard"));
					break;
				case ".prefab":
					GameObject go = LoadPrefab(file, name);
					if (typeof(Component).IsAssignableFrom(type))
						return go.GetComponent(type);
					return go;
				default:
					o = new TextAsset(File.ReadAllBytes(file));
					break;
			}
			o.name = name;
			return type.IsInstanceOfType(o) ? o : null;
		}

		static Texture2D LoadTexture(string path, string file)
		{
			if (s_cache.TryGetValue((path, typeof(Texture2D)), out Object cached) && cached != null)
				return (Texture2D)cached;
			int w = 1, h = 1;
			byte[] head = new byte[24];
			using (FileStream fs = File.OpenRead(file))
				if (fs.Read(head, 0, 24) == 24 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
				{
					w = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
					h = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
				}
			Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false) { name = Path.GetFileNameWithoutExtension(file) };
			s_cache[(path, typeof(Texture2D))] = tex;
			return tex;
		}

		static Sprite[] Sheet(string path, string file)
		{
			if (s_sheets.TryGetValue(path, out Sprite[] sheet))
				return sheet;
			Texture2D tex = LoadTexture(path, file);
			List<Sprite> list = new List<Sprite>();
			string sprites = Path.ChangeExtension(file, ".sprites");
			if (File.Exists(sprites))
			{
				foreach (string line in File.ReadAllLines(sprites))
				{
					string[] p = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (p.Length < 5)
						continue;
					float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
					Sprite s = Sprite.Create(tex, new Rect(F(1), F(2), F(3), F(4)), new Vector2(0.5f, 0.5f), 100f);
					s.name = p[0];
					list.Add(s);
				}
			}
			else
			{
				Sprite s = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f);
				s.name = tex.name;
				list.Add(s);
			}
			return s_sheets[path] = list.ToArray();
		}

		static GameObject LoadPrefab(string file, string name)
		{
			GameObject go = new GameObject(name, true);
			foreach (string line in File.ReadAllLines(file))
			{
				string typeName = line.Trim();
				if (typeName.Length == 0 || typeName.StartsWith("#"))
					continue;
				Type t = typeof(Object).Assembly.GetType("UnityEngine." + typeName);
				if (t == null)
					foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
						if ((t = a.GetType(typeName)) != null)
							break;
				if (t == null)
					Debug.LogError("Prefab " + file + ": unknown component " + typeName);
				else
					go.AddComponent(t);
			}
			return go;
		}

		static float WavLength(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF")
				return 0f;
			int rate = 0, channels = 0, bits = 0;
			for (int i = 12; i + 8 <= b.Length;)
			{
				string id = Encoding.ASCII.GetString(b, i, 4);
				int size = BitConverter.ToInt32(b, i + 4);
				if (id == "fmt " && i + 24 <= b.Length)
				{
					channels = BitConverter.ToInt16(b, i + 10);
					rate = BitConverter.ToInt32(b, i + 12);
					bits = BitConverter.ToInt16(b, i + 22);
				}
				else if (id == "data" && rate > 0 && channels > 0 && bits > 0)
					return (float)Math.Min(size, b.Length - i - 8) / (rate * channels * (bits / 8));
				i += 8 + size + (size & 1);
			}
			return 0f;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> res = new List<T>();
			string full = Path.Combine(Root, path);
			if (typeof(T) == typeof(Sprite))
			{
				string file = FindFile(path, typeof(Sprite));
				if (file != null)
					foreach (Sprite s in Sheet(path, file))
						res.Add(s as T);
			}
			else if (Load(path, typeof(T)) is T one)
				res.Add(one);
			if (Directory.Exists(full))
			{
				HashSet<string> names = new HashSet<string>();
				foreach (string f in Directory.GetFiles(full))
					if (Path.GetExtension(f) != ".sprites" && names.Add(Path.GetFileNameWithoutExtension(f)))
					{
						string sub = path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f);
						if (typeof(T) == typeof(Sprite))
							res.AddRange(LoadAll<T>(sub));
						else if (Load(sub, typeof(T)) is T t)
							res.Add(t);
					}
			}
			return res.ToArray();
		}
	}
}
