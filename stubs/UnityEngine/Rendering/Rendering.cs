// Stand-in for Unity's rendering classes (Camera, Canvas, CanvasGroup, Renderer, Material, Shader,
// textures, Sprite, Graphics, ScreenCapture, sorting) (engine not in the project): they keep the
// values set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	/// <summary>Reads html colours: #RGB, #RGBA, #RRGGBB, #RRGGBBAA, or a few names.</summary>
	public static class ColorUtility
	{
		static readonly Dictionary<string, Color> sNames = new Dictionary<string, Color> {
			{ "red", Color.red }, { "green", Color.green }, { "blue", Color.blue }, { "white", Color.white }, { "black", Color.black },
			{ "yellow", Color.yellow }, { "cyan", Color.cyan }, { "magenta", Color.magenta }, { "grey", Color.gray }, { "gray", Color.gray }, { "clear", Color.clear },
		};

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = Color.black;
			if (string.IsNullOrEmpty(htmlString)) return false;
			if (!htmlString.StartsWith("#")) return sNames.TryGetValue(htmlString.ToLowerInvariant(), out color);
			var hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
			if (hex.Length != 6 && hex.Length != 8) return false;
			uint v;
			if (!uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out v)) return false;
			if (hex.Length == 6) v = (v << 8) | 0xff;
			color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>The first enabled, active camera tagged MainCamera.</summary>
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }

		public float depth;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
		float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		// Orthographic mapping around the camera's position (a perspective camera is treated alike).
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = orthographicSize, w = h * aspect;
			var p = transform.position;
			return new Vector3(p.x + (position.x / Mathf.Max(1, pixelWidth) * 2f - 1f) * w,
				p.y + (position.y / Mathf.Max(1, pixelHeight) * 2f - 1f) * h, p.z + position.z);
		}
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward); }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public int sortingLayerID;
		public bool overrideSorting;
		public float scaleFactor = 1f;
		public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
	}

	public class CanvasGroup : Behaviour
	{
		float mAlpha = 1f;
		public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		Color mColor = Color.white;
		public void SetColor(Color color) { mColor = color; }
		public Color GetColor() { return mColor; }
		public void SetAlpha(float alpha) { mColor.a = alpha; }
		public float GetAlpha() { return mColor.a; }
		public bool cull;
	}

	/// <summary>Sorting layers of the project settings: Default, then those named on first use.</summary>
	public struct SortingLayer
	{
		static readonly List<string> sNames = new List<string> { "Default" };
		int mIndex;
		/// <summary>
		/// Both id and value are the layer's index in the list here; in Unity id is a unique number
		/// that stays when layers are reordered, while value gives the layer's order.
		/// </summary>
		public int id { get { return mIndex; } }
		public string name { get { return sNames[mIndex]; } }
		public int value { get { return mIndex; } }
		/// <summary>
		/// A name not yet known is added as a new layer at the next index, whereas Unity knows only
		/// the layers defined in the project settings; null or empty gives 0, the Default layer.
		/// </summary>
		public static int NameToID(string name)
		{
			if (string.IsNullOrEmpty(name)) return 0;
			int i = sNames.IndexOf(name);
			if (i < 0) { sNames.Add(name); i = sNames.Count - 1; }
			return i;
		}
		public static string IDToName(int id) { return id >= 0 && id < sNames.Count ? sNames[id] : null; }
	}

	public class Renderer : Component
	{
		Material[] mMaterials = new Material[0];
		bool mInstanced;
		public bool enabled = true;
		public int sortingLayerID;
		public int sortingOrder;
		public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }

		public Material sharedMaterial {
			get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
			set { if (mMaterials.Length == 0) mMaterials = new Material[1]; mMaterials[0] = value; mInstanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])mMaterials.Clone(); } set { mMaterials = (Material[])(value ?? new Material[0]).Clone(); mInstanced = false; } }
		/// <summary>The first read copies the shared materials for this renderer alone, as Unity does.</summary>
		public Material material {
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; mInstanced = true; }
		}
		public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; mInstanced = true; } }
		void Instance()
		{
			if (mInstanced) return;
			mInstanced = true;
			for (int i = 0; i < mMaterials.Length; i++)
			{
				if (mMaterials[i] != null) mMaterials[i] = new Material(mMaterials[i]) { name = mMaterials[i].name + " (Instance)" };
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Vector2 size;
	}

	public class MeshRenderer : Renderer {}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

		/// <summary>Any shader name is found: the stand-in keeps one shader object a name.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			// Unity gives null for a name it cannot find; here every name yields a shader, made on
			// the first call and returned again for later calls with the same name.
			if (!sShaders.TryGetValue(name, out s) || s == null) sShaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	/// <summary>Keeps the properties set on it by name; every shader has _Color (white by default).</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var p in source.mValues) mValues[p.Key] = p.Value;
		}

		T Get<T>(string name, T fallback) { object v; return mValues.TryGetValue(name, out v) && v is T ? (T)v : fallback; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>
		/// Unity answers from the properties of the material's shader, so a shader without _Color
		/// gives false there; here _Color is always reported, and any other name only once
		/// something has been set under it.
		/// </summary>
		public bool HasProperty(string name) { return name == "_Color" || mValues.ContainsKey(name); }
		public void SetFloat(string name, float value) { mValues[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetColor(string name, Color value) { mValues[name] = value; }
		public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : default(Color)); }
		public void SetTexture(string name, Texture value) { mValues[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { mValues[name + "_ST.offset"] = value; }
	}

	public class Texture : Object
	{
		protected int mWidth, mHeight;
		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
	}

	/// <summary>Keeps its pixels (RGBA, rows bottom up) so reading, writing and encoding work.</summary>
	public class Texture2D : Texture
	{
		Color32[] mPixels;

		public Texture2D(int width, int height)
		{
			mWidth = width; mHeight = height;
			mPixels = new Color32[width * height];
		}


		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) mPixels[y * mWidth + x] = color; }
		/// <summary>
		/// Unity uploads the pixels to the GPU in Apply; this stub keeps only the array, so the
		/// three overloads do nothing and their arguments are ignored.
		/// </summary>
		public void Apply() {}
		public void Apply(bool updateMipmaps) {}
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) {}
		public bool Resize(int width, int height) { mWidth = width; mHeight = height; mPixels = new Color32[width * height]; return true; }

		/// <summary>A true PNG of the pixels (8-bit RGBA, no filtering, zlib through DeflateStream).</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = mHeight - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < mWidth; x++) { var p = mPixels[y * mWidth + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a); }
			}
			var data = raw.ToArray();
			var z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x01);
			using (var d = new DeflateStream(z, CompressionLevel.Optimal, true)) d.Write(data, 0, data.Length);
			uint a = 1, b = 0;
			foreach (var v in data) { a = (a + v) % 65521; b = (b + a) % 65521; }
			WriteBE(z, (b << 16) | a);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			WriteBE(ihdr, (uint)mWidth); WriteBE(ihdr, (uint)mHeight);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteBE(s, (uint)data.Length);
			var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xffffffff;
			foreach (var v in body)
			{
				crc ^= v;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteBE(s, crc ^ 0xffffffff);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTexture(int width, int height, int depth) { mWidth = width; mHeight = height; this.depth = depth; }
		/// <summary>
		/// Unity allocates the texture on the GPU in Create and frees it in Release; this stub has
		/// nothing to allocate, so Create always returns true and Release does nothing.
		/// </summary>
		public bool Create() { return true; }
		public void Release() {}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
		internal Sprite() { pixelsPerUnit = 100f; }
	}

	public static class Graphics
	{
		/// <summary>Nothing is drawn, so nothing is copied.</summary>
		public static void Blit(Texture source, RenderTexture dest) {}
		public static void Blit(Texture source, RenderTexture dest, Material mat) {}
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) {}
		public static void Blit(Texture source, Material mat) {}
	}

	public static class ScreenCapture
	{
		/// <summary>Writes a PNG of the screen's size (clear, nothing being drawn) under persistentDataPath, as Unity does on mobile, at the end of the frame.</summary>
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
		public static void CaptureScreenshot(string filename, int superSize)
		{
			var path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			var screen = new Texture2D(Mathf.Max(1, Screen.width * superSize), Mathf.Max(1, Screen.height * superSize));
			Frames.sEndOfFrame.Add(() => File.WriteAllBytes(path, screen.EncodeToPNG()));
		}
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		public int sortingLayerID;
		public int sortingOrder;
		public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
	}
}

namespace UnityEngine.U2D
{
	/// <summary>A sprite atlas loaded from a bundle: a blank placeholder.</summary>
	public class SpriteAtlas : Object {}
}
