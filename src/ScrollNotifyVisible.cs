using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a scroll view and tells its children when they enter or leave the viewport, so that
/// items off screen can hide themselves. Each child is told its state once when it is added, then
/// again each time it crosses the viewport's edge.
/// </summary>
public class ScrollNotifyVisible : MonoBehaviour
{
	public interface ScrollChild
	{
		void OnInvisible();
		void OnVisible();
		RectTransform GetRectTransform();
	}

	/// <summary>
	/// The visible area; this object's own RectTransform when not set.
	/// </summary>
	public RectTransform viewport;

	private readonly List<ScrollChild> m_children = new List<ScrollChild>();
	private readonly Dictionary<ScrollChild, bool> m_visible = new Dictionary<ScrollChild, bool>();
	private readonly Vector3[] m_corners = new Vector3[4];

	public void AddChild(ScrollChild child)
	{
		if (child == null || m_visible.ContainsKey(child))
			return;
		m_children.Add(child);
		bool visible = IsVisible(child, GetViewportRect());
		m_visible[child] = visible;
		Notify(child, visible);
	}

	public void RemoveChild(ScrollChild child)
	{
		if (child == null || !m_visible.Remove(child))
			return;
		m_children.Remove(child);
	}

	private void LateUpdate()
	{
		Rect view = GetViewportRect();
		for (int i = m_children.Count - 1; i >= 0; i--)
		{
			ScrollChild child = m_children[i];
			// A destroyed item that was never removed is dropped.
			if (child is Object && (Object)child == null)
			{
				m_visible.Remove(child);
				m_children.RemoveAt(i);
				continue;
			}
			bool visible = IsVisible(child, view);
			if (visible != m_visible[child])
			{
				m_visible[child] = visible;
				Notify(child, visible);
			}
		}
	}

	private static void Notify(ScrollChild child, bool visible)
	{
		if (visible)
			child.OnVisible();
		else
			child.OnInvisible();
	}

	private bool IsVisible(ScrollChild child, Rect view)
	{
		RectTransform rect = child.GetRectTransform();
		if (rect == null)
			return false;
		return WorldRect(rect).Overlaps(view);
	}

	private Rect GetViewportRect()
	{
		RectTransform rect = viewport != null ? viewport : transform as RectTransform;
		if (rect == null)
			return new Rect(-float.MaxValue / 2f, -float.MaxValue / 2f, float.MaxValue, float.MaxValue);
		return WorldRect(rect);
	}

	private Rect WorldRect(RectTransform rect)
	{
		rect.GetWorldCorners(m_corners);
		float xMin = Mathf.Min(m_corners[0].x, m_corners[2].x);
		float xMax = Mathf.Max(m_corners[0].x, m_corners[2].x);
		float yMin = Mathf.Min(m_corners[0].y, m_corners[2].y);
		float yMax = Mathf.Max(m_corners[0].y, m_corners[2].y);
		return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
	}
}
