// Stand-in for the UnityEngine.UI layout components: they hold their settings; no layout is computed (LayoutRebuilder calls are no-ops).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		[SerializeField] bool m_IgnoreLayout;
		[SerializeField] float m_MinWidth = -1f;
		[SerializeField] float m_MinHeight = -1f;
		[SerializeField] float m_PreferredWidth = -1f;
		[SerializeField] float m_PreferredHeight = -1f;
		[SerializeField] float m_FlexibleWidth = -1f;
		[SerializeField] float m_FlexibleHeight = -1f;
		[SerializeField] int m_LayoutPriority = 1;

		public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
		public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
		public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
		public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment = TextAnchor.UpperLeft;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true;
		public bool childForceExpandHeight = true;
		public bool childControlWidth = true;
		public bool childControlHeight = true;
		public bool childScaleWidth;
		public bool childScaleHeight;
		public bool reverseArrangement;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
		public enum Axis { Horizontal, Vertical }
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Corner startCorner;
		public Axis startAxis;
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit;
		public FitMode verticalFit;
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
		public AspectMode aspectMode;
		public float aspectRatio = 1f;
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	public static class LayoutUtility
	{
		public static float GetPreferredWidth(RectTransform rect) { return Get(rect, e => e.preferredWidth, rect != null ? rect.rect.width : 0f); }
		public static float GetPreferredHeight(RectTransform rect) { return Get(rect, e => e.preferredHeight, rect != null ? rect.rect.height : 0f); }
		/// <summary>
		/// Unlike Unity, this stub ignores layoutPriority, ignoreLayout and the min size. It takes
		/// the largest non-negative value any ILayoutElement on the rect gives, so two elements
		/// with preferred widths 50 and 80 yield 80. With no element it returns the rect's current
		/// size, where Unity returns 0.
		/// </summary>
		static float Get(RectTransform rect, Func<ILayoutElement, float> f, float fallback)
		{
			if (rect == null) return 0f;
			float best = -1f;
			foreach (Component c in rect.GetComponents<Component>())
			{
				ILayoutElement e = c as ILayoutElement;
				if (e != null) best = Mathf.Max(best, f(e));
			}
			return best >= 0f ? best : fallback;
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		public float matchWidthOrHeight;
	}
}
