// Stand-in for the Unity engine's PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json under EngineHost.DataFolder, written by Save().
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		// Values are stored as "i:<int>" or "s:<text>".
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json");

		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					loadedFrom = path;
					values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		internal static void Reload() => values = null;

		static string Get(string key, char kind) =>
			Values.TryGetValue(key, out string v) && v.Length >= 2 && v[0] == kind && v[1] == ':' ? v.Substring(2) : null;

		public static int GetInt(string key, int defaultValue = 0) =>
			Get(key, 'i') is string v && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static void SetString(string key, string value) => Values[key] = "s:" + value;

		/// <summary>
		/// Unity also writes the prefs to disk by itself when the application quits; in this stub
		/// nothing but this method writes them.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.DataFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
