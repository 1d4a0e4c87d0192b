// Stand-in for the engine: Application, PlayerPrefs (a text file under persistentDataPath) and Debug (the console).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets").Replace('\\', '/');
		public static string streamingAssetsPath => dataPath + "/StreamingAssets";
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static bool isEditor => false;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		public static void Quit()
		{
			if (EngineLoop.QuitRequested)
				return;
			EngineLoop.QuitRequested = true;
			EngineLoop.SendQuit();
			PlayerPrefs.Save();
		}

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs;
		static string s_file;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_prefs != null)
					return s_prefs;
				s_prefs = new Dictionary<string, object>();
				s_file = Path.Combine(Application.persistentDataPath, "prefs.txt");
				if (File.Exists(s_file))
					foreach (string line in File.ReadAllLines(s_file))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3)
							continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
							s_prefs[key] = i;
						else if (p[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
							s_prefs[key] = f;
						else if (p[0] == "s")
							s_prefs[key] = v;
					}
				return s_prefs;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		static void Set(string key, object v)
		{
			Prefs[key] = v;
			Save();
		}
		static T Get<T>(string key, T def) => Prefs.TryGetValue(key, out object v) && v is T t ? t : def;

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void Save()
		{
			if (s_prefs == null)
				return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in s_prefs)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(s_file, sb.ToString());
		}
	}

	public static class Debug
	{
		static string Str(object o) => o == null ? "Null" : o.ToString();
		public static void Log(object message) => Console.WriteLine(Str(message));
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Str(message));
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + Str(message));
		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
