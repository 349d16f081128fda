// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Mask, CanvasScaler,
// GraphicRaycaster, layout) (engine not in the project): they keep their values and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>The mesh a graphic would hand to the renderer: nothing is drawn, so it is only cleared.</summary>
	public class VertexHelper : IDisposable
	{
		public void Clear() {}
		public void Dispose() {}
	}

	[RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		static Material sDefaultMaterial;
		protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material {
			get {
				if (m_Material != null) return m_Material;
				if (sDefaultMaterial == null) sDefaultMaterial = new Material(Shader.Find("UI/Default"));
				return sDefaultMaterial;
			}
			set { m_Material = value; }
		}
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
	}

	public abstract class MaskableGraphic : Graphic {}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

		float mFillAmount = 1f;
		public Sprite sprite;
		public Type type = Type.Simple;
		public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		public int fontSize = 14;
		public float lineSpacing = 1f;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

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
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : MonoBehaviour {}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public float minWidth = -1, minHeight = -1;
	}

	/// <summary>Layout is not computed by the stand-in: the groups keep their settings.</summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour {}

	public class HorizontalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
	}
}
