// Stand-in for the Unity engine's rendering side: renderers, materials (named properties), shaders,
// textures (no image decoding), cameras (perspective projection from fieldOfView and Screen size),
// lights, particles and render settings. Plain state that the scripts set and read; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// State for scripts to set and read: renderers hold material arrays and, as in Unity, replace
	/// a shared material with their own copy the first time material or materials is read;
	/// materials keep their properties in a dictionary.
	/// </summary>
	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		bool[] own = new bool[0];
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])value.Clone(); own = new bool[mats.Length]; } }
		public Material sharedMaterial
		{
			get => mats.Length > 0 ? mats[0] : null;
			set { if (mats.Length == 0) sharedMaterials = new[] { value }; else { mats[0] = value; own[0] = false; } }
		}
		public Material material { get => Instance(0); set => sharedMaterial = value; }
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) Instance(i); return (Material[])mats.Clone(); }
			set => sharedMaterials = value;
		}
		Material Instance(int i)
		{
			if (i >= mats.Length) return null;
			if (!own[i] && mats[i] != null) { mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" }; own[i] = true; }
			return mats[i];
		}
		internal override void OnCloned() { mats = (Material[])mats.Clone(); own = new bool[mats.Length]; }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Bounds localBounds { get; set; } }
	public class LineRenderer : Renderer
	{
		internal readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
		internal Color startColor;
		/// <summary>
		/// Unity's SetColors sets both ends; only the start color is kept here.
		/// </summary>
		public void SetColors(Color start, Color end) => startColor = start;
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public class Mesh : Object { internal Vector2 uv; }
	public class MeshFilter : Component { public Mesh mesh { get; internal set; } }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			// Unity's Shader.Find gives null for an unknown name; here every name makes a shader,
			// and the same one comes back for that name later.
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; shader = source.shader; renderQueue = source.renderQueue; props = new Dictionary<string, object>(source.props); }
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		T Get<T>(string key) => props.TryGetValue(key, out object v) && v is T t ? t : default;
		public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
		public float GetFloat(string name) => Get<float>(name);
		public Vector2 GetTextureOffset(string name) => Get<Vector2>(name + "_ST_offset");
		public void SetColor(string name, Color value) => props[name] = value;
		public void SetFloat(string name, float value) => props[name] = value;
		public void SetTexture(string name, Texture value) => props[name] = value;
		public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST_offset"] = value;
		public void SetTextureScale(string name, Vector2 value) => props[name + "_ST_scale"] = value;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => Get<Texture>("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
	}

	public enum FilterMode { Bilinear }
	public enum TextureFormat { RGB24 = 3, RGBA4444 = 13 }

	public class Texture : Object
	{
		public int anisoLevel { get; set; }
		public FilterMode filterMode { get; set; }
		public float mipMapBias { get; set; }
	}

	public class Texture2D : Texture
	{
		internal int width;
		public Texture2D(int width, int height) { this.width = width; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void Apply() { }
		/// <summary>No image decoding: the texture keeps its size.</summary>
		public bool LoadImage(byte[] data) => data != null;
		/// <summary>
		/// ReadPixels and SetPixel change nothing here, while Unity writes the pixels into the
		/// texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void SetPixel(int x, int y, Color color) { }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }
	}

	public enum CameraClearFlags { Skybox, Color, Depth }

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float pixelWidth => Screen.width;
		public float pixelHeight => Screen.height;
		public static Camera[] allCameras => Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled && !c.destroyed).ToArray();
		public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");

		float Focal => Screen.height * 0.5f / (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation).Rotate(position - transform.position);
			float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3(Screen.width * 0.5f + l.x / z * Focal, Screen.height * 0.5f + l.y / z * Focal, l.z);
		}
		public Ray ScreenPointToRay(Vector3 position) =>
			new Ray(transform.position, transform.rotation.Rotate(new Vector3((position.x - Screen.width * 0.5f) / Focal, (position.y - Screen.height * 0.5f) / Focal, 1f)));
	}

	public enum LightShadows { None }
	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public LightShadows shadows { get; set; }
	}

	public class ParticleSystem : Component
	{
		internal int emitted;
		public void Emit(int count) => emitted += count;
	}

	public static class RenderSettings { public static Color ambientLight { get; set; } = Color.gray; }
	public static class QualitySettings { public static float shadowDistance { get; set; } }
}
