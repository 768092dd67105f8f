// Stand-in for NGUI's NGUITools and Localization (NGUI plug-in, not available here): parent search, adding a
// missing component, playing a UI sound through an AudioSource, and texts by key from the "Localization" CSV
// text asset in Resources (first line: KEY and the language names; the first language is used).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static AudioSource mSource;

	/// The first T on the given transform or above it, or null.
	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null) return null;
		if (mSource == null) mSource = new GameObject("NGUI Sound").AddComponent<AudioSource>();
		mSource.clip = clip;
		mSource.Play();
		return mSource;
	}
}

public static class Localization
{
	static Dictionary<string, string> mDictionary;

	static Localization() { Host.Resetting += () => mDictionary = null; }

	/// The text of the key in the first language, or the key itself when it has none.
	public static string Get(string key)
	{
		if (mDictionary == null) Load();
		string value;
		return mDictionary.TryGetValue(key, out value) ? value : key;
	}

	static void Load()
	{
		mDictionary = new Dictionary<string, string>();
		TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (asset == null) return;
		string[] lines = asset.text.Replace("\r", "").Split('\n');
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cols = lines[i].Split(',');
			if (cols.Length > 1) mDictionary[cols[0]] = cols[1];
		}
	}
}
