// Stand-in for UnityEngine's Resources and TextAsset (Unity engine, not available here): Load reads the files of
// the "Resources" folder under Application.DataRoot: text files (.txt .xml .json .bytes ...) become TextAssets,
// .png/.jpg files Texture2Ds of the image's size. A path is given without extension, as in Unity.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".html", ".htm", ".csv", ".yaml", ".fnt" };
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Application.DataRoot, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (Path.GetFileNameWithoutExtension(file) != name) continue;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Object asset = null;
				if (textExtensions.Contains(ext) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
					asset = new TextAsset(File.ReadAllBytes(file));
				else if (imageExtensions.Contains(ext) && systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
					asset = LoadImage(File.ReadAllBytes(file));
				if (asset != null)
				{
					asset.name = name;
					return asset;
				}
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		// A texture of the image's size, read from the PNG header or the JPEG frame marker; null if unreadable.
		static Texture2D LoadImage(byte[] b)
		{
			if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				return new Texture2D(BigEndian(b, 16, 4), BigEndian(b, 20, 4), TextureFormat.ARGB32, false);
			if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < b.Length && b[i] == 0xFF)
				{
					int marker = b[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
						return new Texture2D(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2), TextureFormat.ARGB32, false);
					i += 2 + BigEndian(b, i + 2, 2);
				}
			}
			return null;
		}
		static int BigEndian(byte[] b, int at, int count)
		{
			int v = 0;
			for (int k = 0; k < count; k++) v = (v << 8) | b[at + k];
			return v;
		}
	}
}
