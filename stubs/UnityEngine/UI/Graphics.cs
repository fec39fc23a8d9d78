// Stand-in for the UnityEngine.UI graphics: Graphic, MaskableGraphic, Image, RawImage, Text, Mask, RectMask2D, Shadow, Outline, GraphicRaycaster.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
		public virtual Material materialForRendering { get { return material; } }
		public virtual Material defaultMaterial { get { return null; } }
		public virtual Texture mainTexture { get { return null; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public CanvasRenderer canvasRenderer
		{
			get { CanvasRenderer r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
		}
		/// <summary>
		/// Always -1 in this stub; in Unity, this is the canvas renderer's draw depth, and it is -1
		/// only while the graphic is not drawn.
		/// </summary>
		public int depth { get { return -1; } }

		/// <summary>
		/// These dirty calls and Rebuild do nothing in this stub; in Unity, they queue the graphic
		/// for a layout, vertex or material rebuild.
		/// </summary>
		public virtual void SetAllDirty() { }
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
		public virtual void SetNativeSize() { }
		public virtual void Rebuild(CanvasUpdate update) { }

		// No tween runs: the end value is set at once.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			Color c = canvasRenderer.GetColor();
			if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
			if (useAlpha) c.a = targetColor.a;
			canvasRenderer.SetColor(c);
		}
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
	}

	public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
		public bool isMaskingGraphic;
		public virtual void SetClipRect(Rect clipRect, bool validRect) { }
		public virtual void RecalculateClipping() { }
		public virtual void RecalculateMasking() { }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public enum OriginHorizontal { Left, Right }
		public enum OriginVertical { Bottom, Top }
		public enum Origin90 { BottomLeft, TopLeft, TopRight, BottomRight }
		public enum Origin180 { Bottom, Left, Top, Right }
		public enum Origin360 { Bottom, Right, Top, Left }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Sprite m_OverrideSprite;
		float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
		public Type type = Type.Simple;
		public bool preserveAspect;
		public bool fillCenter = true;
		public FillMethod fillMethod = FillMethod.Radial360;
		public bool fillClockwise = true;
		public int fillOrigin;
		public float alphaHitTestMinimumThreshold;
		public float pixelsPerUnitMultiplier = 1f;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		/// <summary>
		/// Always false in this stub, even for a sprite with borders, unlike Unity, which reports
		/// whether the shown sprite has a border.
		/// </summary>
		public bool hasBorder { get { return false; } }
		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }
		public float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width : 0f; } }
		public float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height : 0f; } }

		public override void SetNativeSize()
		{
			if (overrideSprite == null || rectTransform == null) return;
			rectTransform.sizeDelta = new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
		public override Texture mainTexture { get { return m_Texture; } }
		public override void SetNativeSize()
		{
			if (m_Texture == null || rectTransform == null) return;
			rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
		}
	}


	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] Font m_Font;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize = 14;
		public FontStyle fontStyle = FontStyle.Normal;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool alignByGeometry;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public float lineSpacing = 1f;
		public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
		public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;
		public override Texture mainTexture { get { return m_Font != null ? m_Font.material != null ? m_Font.material.mainTexture : null : null; } }

		// A plain estimate: half the font size a character, one font size a line.
		public virtual float preferredWidth
		{
			get
			{
				float w = 0f;
				foreach (string line in m_Text.Split('\n')) w = Mathf.Max(w, line.Length * fontSize * 0.5f);
				return w;
			}
		}
		public virtual float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * lineSpacing; } }
	}

	public class Mask : UIBehaviour
	{
		public bool showMaskGraphic = true;
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class BaseMeshEffect : UIBehaviour { }

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
		public bool useGraphicAlpha = true;
	}

	public class Outline : Shadow { }

	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects { None, TwoD, ThreeD, All }
		public bool ignoreReversedGraphics = true;
		public BlockingObjects blockingObjects = BlockingObjects.None;
		/// <summary>
		/// Adds nothing in this stub; Unity appends the raycast-target graphics of the canvas that
		/// lie under the pointer.
		/// </summary>
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
	}
}
