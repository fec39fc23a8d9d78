// Stand-in for Camera and GeometryUtility: an orthographic mapping of the screen (Screen.width x Screen.height) around the camera's position; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The enabled camera tagged MainCamera; the stand-in falls back on the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		/// <summary>
		/// current is simply main here; in Unity it is the camera now rendering, and null outside
		/// rendering callbacks.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public Rect pixelRect { get { return new Rect(0f, 0f, pixelWidth, pixelHeight); } }
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
			set { m_Aspect = value; }
		}
		float m_Aspect;
		public void ResetAspect() { m_Aspect = 0f; }
		public void Render() { }

		float HalfHeight { get { return orthographic ? orthographicSize : nearClipPlane * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			float h = HalfHeight;
			// Camera rotation is ignored, and a perspective camera uses its near-plane half height
			// for every v.z, whereas Unity widens the view with distance and follows the camera's
			// rotation.
			return new Vector3(p.x + (v.x - 0.5f) * 2f * h * aspect, p.y + (v.y - 0.5f) * 2f * h, p.z + v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			float h = HalfHeight;
			return new Vector3((w.x - p.x) / (2f * h * aspect) + 0.5f, (w.y - p.y) / (2f * h) + 0.5f, w.z - p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			// The ray always points along world forward, where Unity follows the direction the
			// camera faces.
			return new Ray(o, Vector3.forward);
		}
		public Ray ViewportPointToRay(Vector3 v) { return ScreenPointToRay(ViewportToScreenPoint(v)); }
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far, as Unity orders them; normals point inside.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 min = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.nearClipPlane));
			Vector3 max = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.farClipPlane));
			return new[]
			{
				new Plane(Vector3.right, min),
				new Plane(Vector3.left, max),
				new Plane(Vector3.up, min),
				new Plane(Vector3.down, max),
				new Plane(Vector3.forward, min),
				new Plane(Vector3.back, max),
			};
		}

		// True if the box is inside or crosses every plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				Vector3 far = new Vector3(n.x >= 0f ? bounds.max.x : bounds.min.x, n.y >= 0f ? bounds.max.y : bounds.min.y, n.z >= 0f ? bounds.max.z : bounds.min.z);
				if (p.GetDistanceToPoint(far) < 0f) return false;
			}
			return true;
		}
	}
}
