// Stand-in for UnityEngine's PlayerPrefs (Unity engine, not available here): an int/string key store kept in
// PlayerPrefs.json under Application.DataRoot, written on every change and read again when the root changes.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string loadedFrom;

		static PlayerPrefs() { Host.Resetting += () => { store = null; }; }

		static string FilePath { get { return Path.Combine(Application.DataRoot, "PlayerPrefs.json"); } }

		static Store Data
		{
			get
			{
				if (store == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)) : new Store();
				}
				return store;
			}
		}

		static void Save()
		{
			Directory.CreateDirectory(Application.DataRoot);
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store));
		}

		public static bool HasKey(string key) { return Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Data.Ints.TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// Each Set writes the whole store to the file at once; Unity keeps changes in memory and
		/// writes them on PlayerPrefs.Save or when the application quits.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Data.Strings.Remove(key);
			store.Ints[key] = value;
			Save();
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Data.Strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value)
		{
			Data.Ints.Remove(key);
			store.Strings[key] = value;
			Save();
		}
	}
}
