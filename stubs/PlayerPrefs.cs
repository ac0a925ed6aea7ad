// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Kept in memory; Save writes them as JSON to playerprefs.json in PlayerPrefs.folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.json";

		static string folderPath = Path.Combine(AppContext.BaseDirectory, "prefs");
		static Dictionary<string, string> values;

		// Setting it drops what is in memory and loads that folder's file (a restart, for a test).
		public static string folder {
			get => folderPath;
			set {
				folderPath = value;
				values = null;
			}
		}

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					string file = Path.Combine(folderPath, FileName);
					if (File.Exists(file)) {
						try {
							values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
						} catch (Exception e) {
							Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message);
						}
					}
				}
				return values;
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out var v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static void Save()
		{
			Directory.CreateDirectory(folderPath);
			string file = Path.Combine(folderPath, FileName);
			string tmp = file + ".tmp";
			File.WriteAllText(tmp, JsonConvert.SerializeObject(Values, Formatting.Indented));
			File.Move(tmp, file, true);
		}
	}
}
