// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, local and world positions, anchors and rects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		protected Transform() { }

		public bool hasChanged { get; set; }

		internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
		internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

		public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); hasChanged = true; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return (object)m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies local scales component by component up the chain and ignores rotation, so
		/// under a rotated parent with non-uniform scale it can differ from Unity, which takes it
		/// from the world matrix.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}
		internal void SetLossyScale(Vector3 s)
		{
			if ((object)m_Parent == null) { m_LocalScale = s; return; }
			Vector3 p = m_Parent.lossyScale;
			m_LocalScale = new Vector3(Div(s.x, p.x), Div(s.y, p.y), Div(s.z, p.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + localPosition;
			return (object)m_Parent == null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
		public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if ((object)relativeTo != null) position += relativeTo.TransformDirection(translation);
			else position += translation;
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { if ((object)target != null) LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { if ((object)target != null) LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// ---- hierarchy ----
		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while ((object)t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == (object)m_Parent) return;
			if ((object)p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself or its children."); return; }
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			GameObject go = gameObject;
			bool was = go.activeInHierarchy;
			if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if ((object)p != null)
			{
				p.m_Children.Add(this);
				GameObject pg = p.gameObject;
				if (pg.m_Scene != go.m_Scene) go.SetSceneRecursive(pg.m_Scene);
			}
			if (worldPositionStays) { position = wp; rotation = wr; SetLossyScale(ws); }
			hasChanged = true;
			Engine.ActivationChanged(go, was);
		}
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				if (part == "..") found = t.m_Parent;
				else foreach (Transform c in t.m_Children) if (c.name == part) { found = c; break; }
				if ((object)found == null) return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; (object)t != null; t = t.m_Parent) if ((object)t == (object)p) return true;
			return false;
		}
		public int GetSiblingIndex() { return (object)m_Parent == null ? Engine.RootIndex(this) : m_Parent.m_Children.IndexOf(this); }
		/// <summary>
		/// For a root transform this does nothing, where Unity moves it among the scene's root
		/// objects; SetAsFirstSibling and SetAsLastSibling inherit this.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if ((object)m_Parent == null) return;
			List<Transform> l = m_Parent.m_Children;
			l.Remove(this);
			if (index < 0) index = 0;
			if (index > l.Count) index = l.Count;
			l.Insert(index, this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { if ((object)m_Parent != null) SetSiblingIndex(m_Parent.m_Children.Count); }
		public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true); }
		/// <summary>
		/// Walks a copy of the child list taken at the call, so children added, removed or
		/// reordered during a foreach don't change what it yields, unlike Unity's enumerator, which
		/// reads the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		internal virtual void CopyFrom(Transform o)
		{
			m_LocalPosition = o.m_LocalPosition; m_LocalRotation = o.m_LocalRotation; m_LocalScale = o.m_LocalScale;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition = Vector2.zero;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		Rect ParentRect
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				return (object)p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
			}
		}
		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				return new Vector2(pr.xMin + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
					pr.yMin + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
			}
		}
		internal override Vector3 GetLocalPosition()
		{
			Vector2 a = AnchorReference;
			return new Vector3(a.x + m_AnchoredPosition.x, a.y + m_AnchoredPosition.y, m_LocalPosition.z);
		}
		internal override void SetLocalPosition(Vector3 v)
		{
			Vector2 a = AnchorReference;
			m_AnchoredPosition = new Vector2(v.x - a.x, v.y - a.y);
			m_LocalPosition = v;
		}
		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			RectTransform r = o as RectTransform;
			if ((object)r == null) { m_AnchoredPosition = new Vector2(o.m_LocalPosition.x, o.m_LocalPosition.y); return; }
			m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_AnchoredPosition = r.m_AnchoredPosition;
			m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot;
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; hasChanged = true; } }
		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
		}
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
				float h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}
		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				m_SizeDelta -= d;
				m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				m_SizeDelta += d;
				m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
			}
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect;
			int i = (int)axis;
			float parentSize = i == 0 ? pr.width : pr.height;
			Vector2 s = m_SizeDelta;
			if (i == 0) s.x = size - parentSize * (m_AnchorMax.x - m_AnchorMin.x);
			else s.y = size - parentSize * (m_AnchorMax.y - m_AnchorMin.y);
			m_SizeDelta = s;
		}
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float a = end ? 1f : 0f;
			if (axis == 0) { m_AnchorMin.x = a; m_AnchorMax.x = a; m_SizeDelta.x = size; m_AnchoredPosition.x = end ? -inset - size * (1f - m_Pivot.x) : inset + size * m_Pivot.x; }
			else { m_AnchorMin.y = a; m_AnchorMax.y = a; m_SizeDelta.y = size; m_AnchoredPosition.y = end ? -inset - size * (1f - m_Pivot.y) : inset + size * m_Pivot.y; }
		}
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}
		/// <summary>
		/// Empty here, where Unity recalculates the rect; rect and localPosition are computed from
		/// anchors, pivot and sizeDelta on every read anyway.
		/// </summary>
		public void ForceUpdateRectTransforms() { }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}
}
