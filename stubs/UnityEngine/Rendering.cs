// Stand-in for UnityEngine's rendering components and assets (Unity engine, not available here): Renderer,
// MeshRenderer, TrailRenderer, MeshFilter, Material, Shader, Texture, Texture2D, RenderTexture, Light,
// ParticleSystem, GL and Gizmos. Nothing is drawn; each keeps the state it is given. A cloned renderer shares
// its original's materials until material(s) is read, which hands out its own copies named "<name> (Instance)",
// as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 }

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>Every shader here declares a main colour "_Color" and a main texture "_MainTex".</summary>
	public class Material : Object
	{
		Dictionary<string, Color> engineColors = new Dictionary<string, Color> { { "_Color", Color.white } };
		Dictionary<string, Texture> engineTextures = new Dictionary<string, Texture> { { "_MainTex", null } };

		public Material(Shader shader) { name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			name = source.name;
			engineColors = new Dictionary<string, Color>(source.engineColors);
			engineTextures = new Dictionary<string, Texture>(source.engineTextures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return engineTextures["_MainTex"]; } set { engineTextures["_MainTex"] = value; } }

		public bool HasProperty(string propertyName) { return engineColors.ContainsKey(propertyName) || engineTextures.ContainsKey(propertyName); }
		public Color GetColor(string propertyName) { Color c; return engineColors.TryGetValue(propertyName, out c) ? c : Color.clear; }
		/// <summary>A property the shader does not declare is ignored.</summary>
		public void SetColor(string propertyName, Color color) { if (engineColors.ContainsKey(propertyName)) engineColors[propertyName] = color; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		/// <summary>Uploads to the graphics card: nothing to upload to.</summary>
		public void Apply() { }
	}

	public sealed class RenderTexture : Texture
	{
		static RenderTexture() { Host.Resetting += () => active = null; }

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

		public static RenderTexture active { get; set; }
	}

	public static class GL
	{
		/// <summary>Clears the active render target: no pixels are kept.</summary>
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	/// <summary>Editor drawing (OnDrawGizmos), which never runs here.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public abstract class Renderer : Component
	{
		Material[] engineMaterials = new Material[0];
		bool[] engineInstanced = new bool[0];

		public bool enabled { get; set; } = true;

		public Material material
		{
			get { return engineMaterials.Length > 0 ? Instance(0) : null; }
			set { materials = new[] { value }; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < engineMaterials.Length; i++) Instance(i);
				return (Material[])engineMaterials.Clone();
			}
			set { engineMaterials = (Material[])value.Clone(); engineInstanced = new bool[value.Length]; for (int i = 0; i < value.Length; i++) engineInstanced[i] = true; }
		}

		Material Instance(int i)
		{
			if (!engineInstanced[i] && engineMaterials[i] != null)
				engineMaterials[i] = new Material(engineMaterials[i]) { name = engineMaterials[i].name + " (Instance)" };
			engineInstanced[i] = true;
			return engineMaterials[i];
		}

		internal override void ResetEngineState(GameObject go)
		{
			base.ResetEngineState(go);
			engineMaterials = (Material[])engineMaterials.Clone();
			engineInstanced = new bool[engineMaterials.Length];
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public sealed class MeshFilter : Component { }

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	/// <summary>No particles are simulated: the system keeps whether it plays and its emission rate.</summary>
	public sealed class ParticleSystem : Component
	{
		public float emissionRate { get; set; } = 10f;
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.isPlaying = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.isPlaying = false; }
		/// <summary>Removes the live particles: there are none to remove.</summary>
		public void Clear(bool withChildren) { }

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
	}
}
