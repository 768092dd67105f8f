// Stand-in for UnityEngine.AssetBundle and AssetBundleCreateRequest (Unity engine, not available here). A bundle's
// bytes are UTF-8 text in this stand-in's own form, one entry a line (blank lines and lines starting with # skipped):
//   model <name>               the main asset: a GameObject of that name (first line)
//   clip <name> <seconds>      an Animation on the model holding a clip of that length (the name may hold spaces)
//   audio <name> <seconds>     an AudioSource on the model holding a clip of that length
//   child <name> [<Type> ...]  a child of the model carrying components of those classes
// e.g. "model Bear\nclip Take 001 4\naudio Roar 4\nchild VideoPlane MeshRenderer TextureVideoPlayer".
// The model is an asset, outside the scene (no frames) until instantiated. Bytes in another form give no bundle, nor
// does a bundle whose model is already held by a bundle not yet unloaded, as Unity refuses the same files twice.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public sealed class AssetBundle : Object
	{
		static readonly List<AssetBundle> loaded = new List<AssetBundle>();
		static AssetBundle() { Host.Resetting += loaded.Clear; }

		public Object mainAsset { get; private set; }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest { assetBundle = CreateFromMemoryImmediate(binary), isDone = true };
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			GameObject model = null;
			try
			{
				foreach (var raw in Encoding.UTF8.GetString(binary ?? new byte[0]).Split('\n'))
				{
					var line = raw.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (words[0] == "model" && model == null && words.Length == 2)
					{
						model = new GameObject(words[1]);
						continue;
					}
					if (model == null) throw new FormatException(line);
					if (words[0] == "clip" && words.Length >= 3)
					{
						var clip = new AnimationClip();
						clip.name = string.Join(" ", words, 1, words.Length - 2);
						clip.length = float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture);
						var anim = model.GetComponent<Animation>() ?? model.AddComponent<Animation>();
						anim.AddClip(clip, clip.name);
						if (anim.clip == null) anim.clip = clip;
					}
					else if (words[0] == "audio" && words.Length == 3)
					{
						float seconds = float.Parse(words[2], CultureInfo.InvariantCulture);
						model.AddComponent<AudioSource>().clip = AudioClip.Create(words[1], (int)(seconds * 44100), 1, 44100, false, false);
					}
					else if (words[0] == "child" && words.Length >= 2)
					{
						var child = new GameObject(words[1]);
						child.transform.parent = model.transform;
						for (int i = 2; i < words.Length; i++)
							if (child.AddComponent(words[i]) == null) throw new FormatException("no component " + words[i]);
					}
					else throw new FormatException(line);
				}
				if (model == null) throw new FormatException("no model");
				if (loaded.Exists(b => b.name == model.name)) throw new FormatException(model.name + " is already loaded");
			}
			catch (FormatException e)
			{
				Debug.LogError("AssetBundle: unreadable bundle data (" + e.Message + ")");
				if (model != null) DestroyImmediate(model);
				return null;
			}
			foreach (var t in model.GetComponentsInChildren<Transform>(true)) Host.Objects.Remove(t.gameObject);
			var bundle = new AssetBundle { mainAsset = model, name = model.name };
			loaded.Add(bundle);
			return bundle;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) DestroyImmediate(mainAsset);
			mainAsset = null;
			loaded.Remove(this);
			DestroyNow();
		}
	}
}
