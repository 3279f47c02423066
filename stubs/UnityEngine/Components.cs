// Stand-in for Unity's built-in components and assets (camera, audio, rendering, physics,
// particles, input, GUI): they hold their state; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		/// <summary>
		/// Falls back to any camera when none is tagged MainCamera, unlike Unity, which then gives
		/// null.
		/// </summary>
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera") ?? Object.FindObjectOfType<Camera>(); } }
		public CameraClearFlags clearFlags { get; set; }
		public Color backgroundColor { get; set; }
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 1f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		// Orthographic projection centred on the camera, pixel-for-pixel across the screen.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			// Always projects orthographically, even when orthographic is false; Unity then uses a
			// perspective projection from fieldOfView.
			float h = orthographicSize * 2f, w = h * aspect;
			return transform.TransformPoint(new Vector3((v.x - 0.5f) * w, (v.y - 0.5f) * h, v.z));
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			float h = orthographicSize * 2f, w = h * aspect;
			return new Vector3(l.x / w + 0.5f, l.y / h + 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int samples { get { return (int)(length * frequency); } }
		/// <summary>
		/// Fixed rate in this stub; Unity reports the clip's own sample rate.
		/// </summary>
		public int frequency { get { return 44100; } }
	}

	public class AudioSource : Behaviour
	{
		float m_startTime = -1f;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public float time { get { return m_startTime < 0f ? 0f : Time.realtimeSinceStartup - m_startTime; } set { m_startTime = Time.realtimeSinceStartup - value; } }
		public bool isPlaying { get { return m_startTime >= 0f && clip != null && (loop || time < clip.length); } }
		public void Play() { m_startTime = Time.realtimeSinceStartup; }
		public void Stop() { m_startTime = -1f; }
		/// <summary>
		/// Pause forgets the position here, so UnPause restarts from zero; in Unity UnPause resumes
		/// where Pause stopped.
		/// </summary>
		public void Pause() { m_startTime = -1f; }
		public void UnPause() { Play(); }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a shader here; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			m_pixels = new Color[width * height];
		}
		/// <summary>
		/// Out-of-range coordinates always clamp here; Unity clamps or repeats according to
		/// wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
		public void SetPixels(Color[] colors) { m_pixels = (Color[])colors.Clone(); }
		public Color32[] GetPixels32() { return m_pixels.Select(c => (Color32)c).ToArray(); }
		public void SetPixels32(Color32[] colors) { m_pixels = colors.Select(c => (Color)c).ToArray(); }
		public void Apply() { }
		public void Apply(bool mips) { }
		public void ReadPixels(Rect source, int x, int y) { }
		/// <summary>
		/// Decodes nothing and keeps the size; Unity decodes the image and resizes the texture.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() { return new byte[0]; }
		public void Resize(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; }
		/// <summary>
		/// Only SetTexture mirrors _MainTex into mainTexture, so setting mainTexture directly
		/// leaves GetTexture("_MainTex") null, unlike Unity, where both are the same slot.
		/// </summary>
		public void SetTexture(string name, Texture t) { m_textures[name] = t; if (name == "_MainTex") mainTexture = t; }
		public Texture GetTexture(string name) { Texture t; return m_textures.TryGetValue(name, out t) ? t : null; }
		public void SetColor(string name, Color c) { if (name == "_Color") color = c; }
		public void SetFloat(string name, float v) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
				return;
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
				b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals() { }
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; } = new Mesh();
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[] { new Material((Shader)null) };
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Returns the shared material itself; Unity's material getter first makes a copy for this
		/// renderer.
		/// </summary>
		public Material material { get { return m_materials[0]; } set { m_materials[0] = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return m_materials; } set { m_materials = value; } }
		public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value; } }
		public int sortingOrder { get; set; }
		/// <summary>
		/// A zero-size box at the position; Unity gives the world bounds of the rendered mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class MeshRenderer : Renderer { }

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}

	public class Terrain : Behaviour
	{
		public float detailObjectDistance { get; set; }
		public float detailObjectDensity { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		// Layers named by the project get the next free index, as the project's settings would give.
		public static int NameToLayer(string name)
		{
			// Unity returns -1 for an undefined layer name instead of adding it.
			int i = s_names.IndexOf(name);
			if (i < 0)
			{
				s_names.Add(name);
				i = s_names.Count - 1;
			}
			return i;
		}
		public static string LayerToName(int layer) { return layer < s_names.Count ? s_names[layer] : ""; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public static class Physics
	{
		// Casts the ray against the enabled box colliders of active objects, nearest first.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity, int mask = -1)
		{
			hit = new RaycastHit();
			RaycastHit[] hits = RaycastAll(ray, distance, mask);
			if (hits.Length == 0)
				return false;
			hit = hits[0];
			return true;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int mask)
		{
			return Raycast(new Ray(origin, direction), out hit, distance, mask);
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int mask = -1)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			// Only box colliders take part; Unity's raycast tests every collider type.
			foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!c.enabled || (mask & (1 << c.gameObject.layer)) == 0)
					continue;
				Vector3 o = c.transform.InverseTransformPoint(ray.origin) - c.center;
				Vector3 d = c.transform.InverseTransformDirection(ray.direction);
				Vector3 ext = c.size * 0.5f;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Math.Abs(d[i]) < 1e-8f)
						miss = Math.Abs(o[i]) > ext[i];
					else
					{
						float t1 = (-ext[i] - o[i]) / d[i], t2 = (ext[i] - o[i]) / d[i];
						tmin = Math.Max(tmin, Math.Min(t1, t2));
						tmax = Math.Min(tmax, Math.Max(t1, t2));
					}
				}
				if (miss || tmax < Math.Max(tmin, 0f) || tmin > distance)
					continue;
				float t = Math.Max(tmin, 0f);
				hits.Add(new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	public class ParticleSystem : Component
	{
		public struct EmissionModule
		{
			internal ParticleSystem m_system;
			public bool enabled { get { return m_system.m_emitting; } set { m_system.m_emitting = value; } }
		}
		internal bool m_emitting = true;
		public EmissionModule emission { get { return new EmissionModule { m_system = this }; } }
		public float startLifetime { get; set; } = 5f;
		public float time { get; set; }
		public int particleCount { get; private set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { Play(); }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { Stop(); }
		public void Clear() { particleCount = 0; }
		public void Clear(bool withChildren) { Clear(); }
		public void Simulate(float t) { time = t; }
		public void Simulate(float t, bool withChildren, bool restart) { time = t; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, R = 114, S = 115, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F1 = 282, Mouse0 = 323 }

	// Input: nothing is pressed unless a test or the player sets it.
	public static class Input
	{
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static bool[] mouseButtons = new bool[3];
		public static List<Touch> touchList = new List<Touch>();
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int i) { return touchList[i]; }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static bool GetMouseButton(int b) { return mouseButtons[b]; }
		/// <summary>
		/// Always false here, unlike Unity, which is true in the frame a button goes down.
		/// </summary>
		public static bool GetMouseButtonDown(int b) { return false; }
		public static bool GetMouseButtonUp(int b) { return false; }
		public static bool GetKeyDown(KeyCode k) { return s_keysDown.Contains(k); }
		/// <summary>
		/// Always false, even for a key given to PressKey, unlike Unity, where GetKey is true while
		/// a key is held.
		/// </summary>
		public static bool GetKey(KeyCode k) { return false; }
		public static void PressKey(KeyCode k) { s_keysDown.Add(k); }
		internal static void BeginFrame() { s_keysDown.Clear(); }
	}

	public class GUIStyle { public int fontSize { get; set; } }
	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
	}

	// Immediate-mode GUI: draws nothing; each Label or Box prints its text once per OnGUI pass.
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static void Label(Rect r, string text) { Console.WriteLine("[GUI] " + text); }
		public static void Box(Rect r, string text) { if (text.Length > 0) Console.WriteLine("[GUI] " + text); }
		public static bool Button(Rect r, string text) { return false; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
		public static void DrawSphere(Vector3 c, float r) { }
	}
}
