// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Mask, layout and
// effects) (engine not in the project): they keep their values and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>The mesh a graphic would hand to the renderer; kept as lists.</summary>
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> mVerts = new List<UIVertex>();
		readonly List<int> mIndices = new List<int>();
		public VertexHelper() {}
		public int currentVertCount { get { return mVerts.Count; } }
		public int currentIndexCount { get { return mIndices.Count; } }
		public void Clear() { mVerts.Clear(); mIndices.Clear(); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { mVerts.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
		public void AddVert(UIVertex v) { mVerts.Add(v); }
		public void AddTriangle(int idx0, int idx1, int idx2) { mIndices.Add(idx0); mIndices.Add(idx1); mIndices.Add(idx2); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = mVerts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { mVerts[i] = vertex; }
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); foreach (var i in mIndices) stream.Add(mVerts[i]); }
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			foreach (var v in verts) { mIndices.Add(mVerts.Count); mVerts.Add(v); }
		}
		public void Dispose() { Clear(); }
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
	}

	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		static Material sDefaultMaterial;
		protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;

		public static Material defaultGraphicMaterial {
			get { if (sDefaultMaterial == null) sDefaultMaterial = new Material(Shader.Find("UI/Default")); return sDefaultMaterial; }
		}
		public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public bool raycastTarget = true;
		public virtual Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
		public virtual Material materialForRendering { get { return material; } }
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public int depth { get { return -1; } }

		/// <summary>There is no canvas to rebuild, so marks do nothing; Rebuild fills a mesh on demand.</summary>
		public virtual void SetAllDirty() { SetVerticesDirty(); }
		public virtual void SetVerticesDirty() {}
		public virtual void SetMaterialDirty() {}
		public virtual void SetLayoutDirty() {}
		public virtual void SetNativeSize() {}
		public virtual void Rebuild()
		{
			using (var vh = new VertexHelper()) OnPopulateMesh(vh);
		}
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			var r = rectTransform != null ? rectTransform.rect : new Rect();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
		/// <summary>Fades instantly: there is no renderer to fade.</summary>
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
		public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return raycastTarget && isActiveAndEnabled; }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
		public enum OriginHorizontal { Left = 0, Right = 1 }
		public enum OriginVertical { Bottom = 0, Top = 1 }

		float mFillAmount = 1f;
		public Sprite sprite;
		public Sprite overrideSprite { get { return mOverrideSprite != null ? mOverrideSprite : sprite; } set { mOverrideSprite = value; } }
		Sprite mOverrideSprite;
		public Type type = Type.Simple;
		public FillMethod fillMethod = FillMethod.Radial360;
		public int fillOrigin;
		public bool fillClockwise = true;
		public bool fillCenter = true;
		public bool preserveAspect;
		public float alphaHitTestMinimumThreshold;
		public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }
		public bool hasBorder { get { return false; } }
		public override void SetNativeSize()
		{
			if (overrideSprite != null && rectTransform != null) rectTransform.sizeDelta = overrideSprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
		public override Texture mainTexture { get { return texture; } }
		public override void SetNativeSize()
		{
			if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public bool alignByGeometry;
		public float lineSpacing = 1f;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; SetVerticesDirty(); } }

		/// <summary>Measured as if every character were half an em wide (full width for non-ASCII).</summary>
		public virtual float preferredWidth {
			get {
				float max = 0;
				foreach (var line in m_Text.Split('\n'))
				{
					float w = 0;
					foreach (var ch in line) w += ch < 0x80 ? fontSize * 0.5f : fontSize;
					max = Mathf.Max(max, w);
				}
				return max;
			}
		}
		public virtual float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * lineSpacing; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
	}

	public class RectMask2D : UIBehaviour {}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
		public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
		public ScaleMode uiScaleMode;
		public ScreenMatchMode screenMatchMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : MonoBehaviour
	{
		public bool ignoreReversedGraphics = true;
	}

	public interface ILayoutElement {}
	public interface ILayoutController {}
	public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		public bool ignoreLayout;
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
		public int layoutPriority = 1;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutController
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment;
		public virtual void SetLayoutHorizontal() {}
		public virtual void SetLayoutVertical() {}
		public virtual void CalculateLayoutInputHorizontal() {}
		public virtual void CalculateLayoutInputVertical() {}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true, childForceExpandHeight = true;
		public bool childControlWidth = true, childControlHeight = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {}
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
		public Corner startCorner;
		public Axis startAxis;
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutController
	{
		public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
		public FitMode horizontalFit, verticalFit;
		public virtual void SetLayoutHorizontal() {}
		public virtual void SetLayoutVertical() {}
	}

	/// <summary>Layout is not computed by the stand-in; rebuild requests do nothing.</summary>
	public static class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect) {}
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {}
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
		public bool useGraphicAlpha = true;
		public override void ModifyMesh(VertexHelper vh) {}
	}

	public class Outline : Shadow {}
	public class PositionAsUV1 : BaseMeshEffect { public override void ModifyMesh(VertexHelper vh) {} }
}
