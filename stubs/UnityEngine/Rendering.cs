// Stand-in for the engine's rendering types: nothing is drawn; meshes, materials, textures, texts, particle systems
// and cameras keep their values, and cameras compute their orthographic projections.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Shader : Object {
		/// <summary>
		/// Always true in this stub; Unity reports whether the shader can run on the current
		/// hardware.
		/// </summary>
		public bool isSupported { get { return true; } }
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name gives a shader, made on the first request and reused after that; Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) {
			Shader s;
			if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object {
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; properties = new Dictionary<string, object>(source.properties); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
		public Color GetColor(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white; }
		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public float GetFloat(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public void SetVector(string propertyName, Vector4 vector) { properties[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) ? v as Texture : null; }
		public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_ST"] = scale; }
	}

	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; }
		public int anisoLevel { get; set; }
	}

	// Pixels are kept as a texture of 8-bit channels holds them: each channel clamped to 0..1 and rounded to a step of
	// 1/255.
	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// format, mipmap and linear are ignored, so every texture keeps four 8-bit channels,
		/// whereas in Unity a format such as Alpha8 stores alpha only.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear = false) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		static float Channel(float v) { return (float)Math.Round(Mathf.Clamp01(v) * 255f, MidpointRounding.AwayFromZero) / 255f; }
		static Color Stored(Color c) { return new Color(Channel(c.r), Channel(c.g), Channel(c.b), Channel(c.a)); }
		public void SetPixels(Color[] colors) {
			for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = Stored(colors[i]);
		}
		/// <summary>
		/// miplevel is ignored and the single pixel array is written, while Unity writes the given
		/// mip level. Example: x = 2, y = 1 on a texture of width 4 starts writing at index 1 * 4 +
		/// 2 = 6.
		/// </summary>
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) {
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = Stored(colors[j * blockWidth + i]);
		}
		/// <summary>
		/// Coordinates are always clamped to the edge, whatever wrapMode says; Unity repeats them
		/// when wrapMode is Repeat. Example: x = -1 reads column 0 here.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public class Sprite : Object {
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
	}

	public class Font : Object { }

	public class TextAsset : Object {
		public string text { get; set; } = "";
		/// <summary>
		/// Built from text as UTF-8, so the raw bytes of a binary asset are not kept, unlike Unity,
		/// which returns the asset's own bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	// Like the engine, each array is copied in and handed out as a copy (null clears it), and setting the triangles
	// recalculates the bounds.
	public class Mesh : Object {
		Vector3[] verticesValue = new Vector3[0], normalsValue = new Vector3[0];
		Vector2[] uvValue = new Vector2[0], uv2Value = new Vector2[0];
		Color[] colorsValue = new Color[0];
		int[] trianglesValue = new int[0];
		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		// As the engine: fewer vertices than the triangles reference are refused, with an error.
		public Vector3[] vertices {
			get { return Copy(verticesValue); }
			set {
				Vector3[] v = Copy(value);
				foreach (int t in trianglesValue) if (t >= v.Length) { Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array."); return; }
				verticesValue = v;
			}
		}
		public Vector3[] normals { get { return Copy(normalsValue); } set { normalsValue = Copy(value); } }
		public Vector2[] uv { get { return Copy(uvValue); } set { uvValue = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(uv2Value); } set { uv2Value = Copy(value); } }
		public Color[] colors { get { return Copy(colorsValue); } set { colorsValue = Copy(value); } }
		/// <summary>
		/// No index is checked against the vertex count here, while Unity refuses triangles that
		/// reference missing vertices and logs an error.
		/// </summary>
		public int[] triangles { get { return Copy(trianglesValue); } set { trianglesValue = Copy(value); RecalculateBounds(); } }
		public int vertexCount { get { return verticesValue.Length; } }
		public Bounds bounds { get; set; }
		public void Clear() {
			verticesValue = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[verticesValue.Length];
			int[] t = trianglesValue;
			for (int i = 0; i + 2 < t.Length; i += 3) {
				Vector3 face = Vector3.Cross(verticesValue[t[i + 1]] - verticesValue[t[i]], verticesValue[t[i + 2]] - verticesValue[t[i]]);
				n[t[i]] += face;
				n[t[i + 1]] += face;
				n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normalsValue = n;
		}
		public void RecalculateBounds() {
			if (verticesValue.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(verticesValue[0], Vector3.zero);
			foreach (Vector3 v in verticesValue) b.Encapsulate(v);
			bounds = b;
		}
		public void Optimize() { }
	}

	public class MeshFilter : Component {
		Mesh meshValue;
		public Mesh sharedMesh { get { return meshValue; } set { meshValue = value; } }
		public Mesh mesh { get { if (meshValue == null) meshValue = new Mesh(); return meshValue; } set { meshValue = value; } }
	}

	public class Renderer : Component {
		Material shared;
		bool instanced;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		public Material material {
			get {
				if (!instanced && shared != null) { shared = new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
		public Bounds bounds {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				Bounds local = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Vector3 s = transform.lossyScale;
				// Only position and scale are applied, not rotation, so a rotated object keeps its
				// unrotated size; Unity's bounds enclose the rotated mesh box.
				return new Bounds(transform.TransformPoint(local.center), new Vector3(Mathf.Abs(local.size.x * s.x), Mathf.Abs(local.size.y * s.y), Mathf.Abs(local.size.z * s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[0];
		public Color startColor { get; private set; }
		public Color endColor { get; private set; }
		public float startWidth { get; private set; }
		public float endWidth { get; private set; }
		public bool useWorldSpace { get; set; } = true;
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class TextMesh : Component {
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public float offsetZ { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool richText { get; set; } = true;
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement {
		public string text { get; set; } = "";
		public bool richText { get; set; } = true;
		public float tabSize { get; set; } = 4f;
		public Color color { get { return material.color; } set { material.color = value; } }
		public Material material { get; set; } = new Material((Shader)null);
		public Vector2 pixelOffset { get; set; }
		public int fontSize { get; set; }
		public Font font { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
	}

	// Plays while looping, or for its duration; its particles live on for their lifetime after that.
	public class ParticleSystem : Component {
		float playingUntil = float.NegativeInfinity;
		public bool isPlaying { get { return Time.time < playingUntil; } }
		public bool playOnAwake { get; set; }
		public float duration { get; set; } = 5f;
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public bool loop { get; set; } = true;
		public void Play() { foreach (ParticleSystem p in Children()) p.Begin(); }
		internal void Begin() { playingUntil = loop ? float.PositiveInfinity : Time.time + duration; }
		public void Stop() { foreach (ParticleSystem p in Children()) if (p.isPlaying) p.playingUntil = Time.time; }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) {
			foreach (ParticleSystem p in withChildren ? Children() : new[] { this }) if (Time.time < p.playingUntil + p.startLifetime) return true;
			return false;
		}
		ParticleSystem[] Children() { return new[] { this }.Concat(GetComponentsInChildren<ParticleSystem>().Where(p => p != this)).ToArray(); }
	}

	public class GUITexture : GUIElement {
		public Color color { get; set; } = Color.gray;
		public Texture texture { get; set; }
	}

	public enum TransparencySortMode { Default, Perspective, Orthographic }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour {
		public static Camera main {
			get {
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go != null ? go.GetComponent<Camera>() : null;
			}
		}
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public TransparencySortMode transparencySortMode { get; set; }
		/// <summary>
		/// The setter ignores its value; in Unity, setting aspect overrides the ratio taken from
		/// the screen.
		/// </summary>
		public float aspect { get { return pixelWidth / (float)pixelHeight; } set { } }
		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }

		// Screen point (pixels, z = distance along the view) to world, orthographic.
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			// The mapping is always orthographic, even when orthographic is false, and fieldOfView
			// is never used, unlike a perspective camera in Unity.
			float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
			float x = (position.x / pixelWidth * 2f - 1f) * halfWidth;
			float y = (position.y / pixelHeight * 2f - 1f) * halfHeight;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
			return new Vector3((local.x / halfWidth + 1f) * 0.5f * pixelWidth, (local.y / halfHeight + 1f) * 0.5f * pixelHeight, local.z);
		}
		public Ray ScreenPointToRay(Vector3 position) {
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}
}
