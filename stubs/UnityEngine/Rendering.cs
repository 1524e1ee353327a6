// Stand-in for Unity's engine (not Unity's code): rendering data only; nothing is drawn.
// Textures are blank placeholders; the font has fixed metrics for printable ASCII.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	/// <summary>A blank placeholder texture.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader named after it here, while Unity's Shader.Find gives null
		/// when no shader by that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object, ICloneable
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader?.name; props["_Color"] = Color.white; }
		public Material(Material source) { name = source.name; shader = source.shader; props = new Dictionary<string, object>(source.props); }
		public object Clone() { return new Material(this); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return props.TryGetValue("_MainTex", out object t) ? (Texture)t : null; } set { props["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { props["_MainTex_Offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", new Vector2(1, 1)); } set { props["_MainTex_Scale"] = value; } }
		T Get<T>(string k, T d) { return props.TryGetValue(k, out object v) ? (T)v : d; }

		/// <summary>
		/// True only for names already set on this material, and the constructor sets _Color; Unity
		/// asks the shader, so a property the shader declares counts even if it was never set.
		/// </summary>
		public bool HasProperty(string p) { return props.ContainsKey(p); }
		public void SetColor(string p, Color c) { props[p] = c; }
		public Color GetColor(string p) { return Get(p, Color.white); }
		public void SetVector(string p, Vector4 v) { props[p] = v; }
		public Vector4 GetVector(string p) { return Get(p, new Vector4(0, 0, 0, 0)); }
		public void SetFloat(string p, float v) { props[p] = v; }
		public float GetFloat(string p) { return Get(p, 0f); }
	}

	public class Renderer : Component
	{
		Material shared;
		[NonSerialized] bool instanced;
		public bool enabled = true;
		public bool castShadows, receiveShadows;

		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		public Material material
		{
			get
			{
				if (!instanced) { shared = shared == null ? new Material((Shader)null) : new Material(shared); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : LocalBounds();
				return Physics.WorldBox(transform, local.center, local.size);
			}
		}
		internal virtual Bounds LocalBounds()
		{
			TextMesh tm = GetComponent<TextMesh>();
			return tm != null ? tm.LocalBounds() : new Bounds(Vector3.zero, Vector3.zero);
		}
	}
	public class MeshRenderer : Renderer { }

	public class Mesh : Object, ICloneable
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		public Bounds bounds;
		// Like the engine's, the arrays are copied in and out.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
		public object Clone() { return new Mesh { name = name, verts = verts, uvs = uvs, tris = tris, bounds = bounds }; }
		public void Clear() { verts = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0]; }
		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Bounds b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>A 1x1 quad centred on the origin, facing -z, as an imported plane would be.</summary>
		public static Mesh Quad()
		{
			Mesh m = new Mesh { name = "Quad" };
			m.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
			m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
			m.triangles = new[] { 0, 2, 1, 2, 3, 1 };
			m.RecalculateBounds();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		[NonSerialized] bool instanced;
		public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }
		public Mesh mesh
		{
			get
			{
				if (!instanced) { shared = shared == null ? new Mesh() : (Mesh)shared.Clone(); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}

	public struct CharacterInfo
	{
		public int index, size;
		public Rect uv, vert;
		public float width;
		public bool flipped;
	}

	/// <summary>
	/// A dynamic font with fixed metrics: every printable ASCII glyph is 0.6 of the size wide and one size high,
	/// its top 0.8 of the size above the baseline. Requested glyphs (character and size) fill a square grid of
	/// cells in the texture in request order; when they outgrow it the grid doubles its side, every glyph's uv
	/// moves, and textureRebuildCallback is called.
	/// </summary>
	public sealed class Font : Object
	{
		public Material material = new Material(Shader.Find("Font"));
		public Action textureRebuildCallback;
		public int fontSize = 16;
		readonly List<int> glyphs = new List<int>();
		int side = 8;

		public void RequestCharactersInTexture(string characters) { RequestCharactersInTexture(characters, 0); }
		public void RequestCharactersInTexture(string characters, int size)
		{
			int s = size == 0 ? fontSize : size;
			bool rebuilt = false;
			foreach (char ch in characters)
			{
				if (ch < 32 || ch > 126 || glyphs.Contains(s * 128 + ch)) continue;
				glyphs.Add(s * 128 + ch);
				for (; glyphs.Count > side * side; side *= 2) rebuilt = true;
			}
			if (rebuilt && textureRebuildCallback != null) textureRebuildCallback();
		}
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			info = new CharacterInfo();
			int s = size == 0 ? fontSize : size;
			int cell = glyphs.IndexOf(s * 128 + ch);
			if (cell < 0) return false;
			info.index = ch; info.size = s;
			info.uv = new Rect((cell % side) / (float)side, 1 - (cell / side + 1) / (float)side, 1f / side, 1f / side);
			info.vert = new Rect(0, 0.8f * s, 0.6f * s, -s);
			info.width = 0.6f * s;
			return true;
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	/// <summary>3D text: its renderer's bounds grow with the text (a glyph 0.6 by 1 of characterSize * fontSize / 10), placed by the anchor.</summary>
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public float characterSize = 1;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public Color color = Color.white;

		internal Vector2 Size()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float unit = characterSize * (fontSize == 0 ? 13 : fontSize) / 10f;
			return new Vector2(0.6f * unit * longest, unit * lines.Length);
		}
		internal Bounds LocalBounds()
		{
			Vector2 s = Size();
			int a = (int)anchor;
			return new Bounds(new Vector3((1 - a % 3) * s.x / 2, (a / 3 - 1) * s.y / 2, 0), new Vector3(s.x, s.y, 0));
		}
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] points = new Vector3[0];
		public void SetVertexCount(int n) { Array.Resize(ref points, n); }
		public void SetPosition(int i, Vector3 p) { points[i] = p; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying;
		public int particleCount;
		/// <summary>
		/// Only adds to a counter: no particles are simulated or expire, and Play emits none, so
		/// particleCount changes only through Emit and Clear, unlike Unity, where it follows the
		/// live particles.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { particleCount = 0; }
	}

	public class GUIElement : Behaviour
	{
		internal virtual Rect ScreenRect() { return new Rect(0, 0, 0, 0); }
		public bool HitTest(Vector3 screenPosition) { return enabled && ScreenRect().Contains(screenPosition); }
	}

	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		/// <summary>
		/// Ignores the transform's scale; in Unity a GUITexture's localScale x and y add that
		/// fraction of the screen to the rect's width and height.
		/// </summary>
		internal override Rect ScreenRect()
		{
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	public sealed class GUILayer : Behaviour
	{
		/// <summary>The topmost (highest z) enabled GUI element under the point, of the layers this camera sees, but Ignore Raycast.</summary>
		public GUIElement HitTest(Vector3 screenPosition)
		{
			GUIElement best = null;
			foreach (GUIElement e in (GUIElement[])FindObjectsOfType(typeof(GUIElement)))
				if (e.gameObject.layer != 2 && (GetComponent<Camera>() == null || (camera.cullingMask & (1 << e.gameObject.layer)) != 0)
					&& e.HitTest(screenPosition) && (best == null || e.transform.position.z > best.transform.position.z)) best = e;
			return best;
		}
	}

	public static class GUI
	{
		static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
		/// <summary>Nothing is drawn: a label is logged when its text at that place changes.</summary>
		public static void Label(Rect position, string text)
		{
			string at = position.ToString();
			if (shown.TryGetValue(at, out string old) && old == text) return;
			shown[at] = text;
			Debug.Log("GUI.Label " + text);
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No clip plays, so isPlaying stays true until Stop or Pause; in Unity it turns false by
		/// itself when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1;
	}
}
