// Stand-in for Canvas, CanvasGroup, CanvasRenderer and RectOffset: they hold their values and draw nothing.
using System;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
		public bool overrideSorting;
		public bool pixelPerfect;
		public float planeDistance = 100f;
		public int sortingOrder;
		public int sortingLayerID;
		public string sortingLayerName = "Default";
		public int targetDisplay;
		public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
		public Canvas rootCanvas
		{
			get
			{
				Canvas c = this;
				Transform t = transform.parent;
				while (t != null) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; t = t.parent; }
				return c;
			}
		}
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		public bool cull;
		/// <summary>
		/// hasMoved is fixed at false here, whereas Unity reports true when the renderer has moved
		/// since the last canvas update.
		/// </summary>
		public bool hasMoved { get { return false; } }
		public Color GetColor() { return m_Color; }
		public void SetColor(Color color) { m_Color = color; }
		public float GetAlpha() { return m_Color.a; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
		public void Clear() { }
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}
