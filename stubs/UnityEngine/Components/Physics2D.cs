// Stand-in for 2D (and bare 3D) physics: bodies hold their values (no simulation step); Physics2D queries test the active colliders' boxes and circles by their transforms.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
	public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }

	public sealed class PhysicsMaterial2D : Object
	{
		public float friction = 0.4f;
		public float bounciness;
		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }
	}

	public sealed class Rigidbody2D : Component
	{
		RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
		bool m_Sleeping;

		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool simulated = true;
		public bool useAutoMass;
		public bool freezeRotation;
		public RigidbodyConstraints2D constraints;
		public RigidbodyInterpolation2D interpolation;
		public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
		public CollisionDetectionMode2D collisionDetectionMode;
		public PhysicsMaterial2D sharedMaterial;
		public Vector2 centerOfMass;
		public float inertia = 1f;

		public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
		public bool isKinematic { get { return m_BodyType == RigidbodyType2D.Kinematic; } set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }
		public Vector2 worldCenterOfMass { get { return position + centerOfMass; } }

		// A force is an impulse over one fixed step (Force) or at once (Impulse); only dynamic bodies move.
		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (m_BodyType != RigidbodyType2D.Dynamic || !simulated) return;
			float m = mass > 0f ? mass : 1f;
			// velocity changes at once here, where Unity accumulates the force until the next
			// physics step; for example, force (10, 0), mass 2 and fixedDeltaTime 0.02 add (0.1,
			// 0) with Force and (5, 0) with Impulse.
			Vector2 dv = mode == ForceMode2D.Impulse ? force / m : force * (Time.fixedDeltaTime / m);
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) dv.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) dv.y = 0f;
			velocity += dv;
			m_Sleeping = false;
		}
		public void AddForceAtPosition(Vector2 force, Vector2 position) { AddForceAtPosition(force, position, ForceMode2D.Force); }
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode)
		{
			AddForce(force, mode);
			if (m_BodyType != RigidbodyType2D.Dynamic || !simulated || (constraints & RigidbodyConstraints2D.FreezeRotation) != 0) return;
			Vector2 r = position - worldCenterOfMass;
			float torque = r.x * force.y - r.y * force.x;
			AddTorque(torque, mode);
		}
		public void AddRelativeForce(Vector2 relativeForce) { AddForce(transform.TransformDirection(relativeForce), ForceMode2D.Force); }
		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode) { AddForce(transform.TransformDirection(relativeForce), mode); }
		public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
		public void AddTorque(float torque, ForceMode2D mode)
		{
			if (m_BodyType != RigidbodyType2D.Dynamic || !simulated || (constraints & RigidbodyConstraints2D.FreezeRotation) != 0) return;
			float i = inertia > 0f ? inertia : 1f;
			angularVelocity += (mode == ForceMode2D.Impulse ? torque / i : torque * Time.fixedDeltaTime / i) * Mathf.Rad2Deg;
		}
		/// <summary>
		/// MovePosition and MoveRotation set the transform at once, while Unity moves the body
		/// during the next physics step.
		/// </summary>
		public void MovePosition(Vector2 position) { this.position = position; }
		public void MoveRotation(float angle) { rotation = angle; }
		public void Sleep() { m_Sleeping = true; }
		public void WakeUp() { m_Sleeping = false; }
		public bool IsSleeping() { return m_Sleeping; }
		public bool IsAwake() { return !m_Sleeping; }
		/// <summary>
		/// The body's IsTouching is always false in this stub; Unity checks its colliders'
		/// contacts.
		/// </summary>
		public bool IsTouching(Collider2D collider) { return false; }
		public Vector2 GetPoint(Vector2 point) { return transform.InverseTransformPoint(point); }
		public Vector2 GetRelativePoint(Vector2 relativePoint) { return transform.TransformPoint(relativePoint); }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public bool usedByEffector;
		public Vector2 offset;
		public float density = 1f;
		public PhysicsMaterial2D sharedMaterial;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public float friction { get { return sharedMaterial != null ? sharedMaterial.friction : 0.4f; } }
		public float bounciness { get { return sharedMaterial != null ? sharedMaterial.bounciness : 0f; } }

		// The shape's extent around offset, in local units, before scale.
		internal abstract Vector2 LocalSize { get; }
		internal virtual Vector2 LocalCenter { get { return offset; } }
		internal virtual bool IsCircle { get { return false; } }

		internal Vector2 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }
		/// <summary>
		/// Rotation is ignored, so a shape stays axis-aligned in world space and each axis scales
		/// by its own lossy scale; Unity rotates the shape with the transform.
		/// </summary>
		internal Vector2 WorldSize
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector2 l = LocalSize;
				return new Vector2(Mathf.Abs(l.x * s.x), Mathf.Abs(l.y * s.y));
			}
		}
		/// <summary>
		/// A circle's radius follows only the x scale here; Unity scales it by the larger of the
		/// absolute x and y scales.
		/// </summary>
		internal float WorldRadius { get { return WorldSize.x * 0.5f; } }

		public Bounds bounds { get { Vector2 c = WorldCenter; Vector2 s = WorldSize; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(s.x, s.y, 0f)); } }

		public bool OverlapPoint(Vector2 point)
		{
			Vector2 c = WorldCenter;
			if (IsCircle) return (point - c).sqrMagnitude <= WorldRadius * WorldRadius;
			Vector2 h = WorldSize * 0.5f;
			return Mathf.Abs(point.x - c.x) <= h.x && Mathf.Abs(point.y - c.y) <= h.y;
		}

		public Vector2 ClosestPoint(Vector2 position)
		{
			Vector2 c = WorldCenter;
			if (IsCircle)
			{
				Vector2 d = position - c;
				return d.magnitude <= WorldRadius ? position : c + d.normalized * WorldRadius;
			}
			Vector2 h = WorldSize * 0.5f;
			return new Vector2(Mathf.Clamp(position.x, c.x - h.x, c.x + h.x), Mathf.Clamp(position.y, c.y - h.y, c.y + h.y));
		}

		internal bool OverlapCircle(Vector2 p, float r)
		{
			Vector2 q = ClosestPoint(p);
			return (q - p).sqrMagnitude <= r * r;
		}

		public bool IsTouching(Collider2D collider) { return collider != null && Physics2D.Touch(this, collider); }

		// Distance along the ray to the shape (0 when the origin is inside), or -1.
		internal float Raycast(Vector2 o, Vector2 d, float max, out Vector2 normal)
		{
			normal = Vector2.zero;
			Vector2 c = WorldCenter;
			if (OverlapPoint(o)) { normal = -d; return 0f; }
			if (IsCircle)
			{
				float r = WorldRadius;
				Vector2 m = o - c;
				float b = Vector2.Dot(m, d), cc = Vector2.Dot(m, m) - r * r;
				if (cc > 0f && b > 0f) return -1f;
				float disc = b * b - cc;
				if (disc < 0f) return -1f;
				float t = -b - Mathf.Sqrt(disc);
				if (t < 0f || t > max) return -1f;
				normal = ((o + d * t) - c).normalized;
				return t;
			}
			Vector2 h = WorldSize * 0.5f;
			float tmin = 0f, tmax = max;
			Vector2 n = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, ca = axis == 0 ? c.x : c.y, ha = axis == 0 ? h.x : h.y;
				if (Mathf.Abs(da) < 1e-8f) { if (oa < ca - ha || oa > ca + ha) return -1f; continue; }
				float t1 = (ca - ha - oa) / da, t2 = (ca + ha - oa) / da;
				float sign = -1f;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
				if (t1 > tmin) { tmin = t1; n = axis == 0 ? new Vector2(sign, 0f) : new Vector2(0f, sign); }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return -1f;
			}
			normal = n;
			return tmin;
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public float edgeRadius;
		public bool autoTiling;
		internal override Vector2 LocalSize { get { return size + Vector2.one * (2f * edgeRadius); } }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 LocalSize { get { return new Vector2(radius * 2f, radius * 2f); } }
		internal override bool IsCircle { get { return true; } }
	}

	// Tested by the bounds of its points.
	public sealed class PolygonCollider2D : Collider2D
	{
		List<Vector2[]> m_Paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
		Owner m_Own;
		public PolygonCollider2D() { m_Own = new Owner(this); }
		List<Vector2[]> Paths { get { if (!Owner.Mine(ref m_Own, this)) m_Paths = new List<Vector2[]>(m_Paths); return m_Paths; } }

		public Vector2[] points { get { return Paths[0]; } set { Paths[0] = value ?? new Vector2[0]; } }
		public int pathCount
		{
			get { return Paths.Count; }
			set { while (Paths.Count < value) m_Paths.Add(new Vector2[0]); if (value >= 0 && value < m_Paths.Count) m_Paths.RemoveRange(value, m_Paths.Count - value); }
		}
		public Vector2[] GetPath(int index) { return Paths[index]; }
		public void SetPath(int index, Vector2[] points) { Paths[index] = points ?? new Vector2[0]; }
		public int GetTotalPointCount() { int n = 0; foreach (Vector2[] p in Paths) n += p.Length; return n; }

		Rect PointBounds
		{
			get
			{
				bool any = false;
				float x0 = 0f, y0 = 0f, x1 = 0f, y1 = 0f;
				foreach (Vector2[] path in Paths)
					foreach (Vector2 p in path)
					{
						if (!any) { x0 = x1 = p.x; y0 = y1 = p.y; any = true; continue; }
						x0 = Mathf.Min(x0, p.x); x1 = Mathf.Max(x1, p.x); y0 = Mathf.Min(y0, p.y); y1 = Mathf.Max(y1, p.y);
					}
				return Rect.MinMaxRect(x0, y0, x1, y1);
			}
		}
		internal override Vector2 LocalSize { get { return PointBounds.size; } }
		internal override Vector2 LocalCenter { get { return offset + PointBounds.center; } }
	}

	public sealed class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
		public float edgeRadius;
		public int pointCount { get { return points.Length; } }
		public int edgeCount { get { return Math.Max(0, points.Length - 1); } }
		/// <summary>
		/// An edge collider is tested as the filled box around its points, widened by edgeRadius,
		/// so points inside that box overlap it; Unity's edge has no inside.
		/// </summary>
		internal override Vector2 LocalSize
		{
			get
			{
				if (points.Length == 0) return Vector2.zero;
				Vector2 min = points[0], max = points[0];
				foreach (Vector2 p in points) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
				return max - min + Vector2.one * (2f * edgeRadius);
			}
		}
		internal override Vector2 LocalCenter
		{
			get
			{
				if (points.Length == 0) return offset;
				Vector2 min = points[0], max = points[0];
				foreach (Vector2 p in points) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
				return offset + (min + max) * 0.5f;
			}
		}
	}

	public struct JointAngleLimits2D { public float min; public float max; }
	public struct JointMotor2D { public float motorSpeed; public float maxMotorTorque; }

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public bool enableCollision;
		public float breakForce = float.PositiveInfinity;
		public float breakTorque = float.PositiveInfinity;
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor;
		public Vector2 connectedAnchor;
		public bool autoConfigureConnectedAnchor = true;
	}

	public sealed class HingeJoint2D : AnchoredJoint2D
	{
		public bool useMotor;
		public bool useLimits;
		public JointMotor2D motor;
		public JointAngleLimits2D limits;
		/// <summary>
		/// jointAngle is fixed at 0, as joints here constrain nothing; Unity reports the joint's
		/// actual angle.
		/// </summary>
		public float jointAngle { get { return 0f; } }
	}

	public sealed class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance = 1f;
		public bool autoConfigureDistance = true;
		public bool maxDistanceOnly;
	}

	public sealed class SpringJoint2D : AnchoredJoint2D
	{
		public float distance = 1f;
		public float dampingRatio;
		public float frequency = 1f;
		public bool autoConfigureDistance = true;
	}

	public struct RaycastHit2D
	{
		public Vector2 centroid { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float separation { get; set; }
		public Vector2 relativeVelocity { get; set; }
		public Collider2D collider { get; set; }
		public Collider2D otherCollider { get; set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
	}

	// The stand-in raises no collisions; a test may build one (the setters are stand-in only) and call the handler.
	public class Collision2D
	{
		public Collider2D collider { get; set; }
		public Collider2D otherCollider { get; set; }
		public Vector2 relativeVelocity { get; set; }
		public bool enabled { get; set; } = true;
		public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
		public int contactCount { get { return contacts.Length; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public ContactPoint2D GetContact(int index) { return contacts[index]; }
		public int GetContacts(ContactPoint2D[] contacts) { int n = Math.Min(contacts.Length, this.contacts.Length); Array.Copy(this.contacts, contacts, n); return n; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 4;

		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers = true;
		public static bool queriesStartInColliders = true;
		public static bool autoSimulation = true;
		static readonly HashSet<long> s_IgnoredLayers = new HashSet<long>();

		// Called by Engine.Reset.
		static void EngineReset()
		{
			gravity = new Vector2(0f, -9.81f);
			queriesHitTriggers = queriesStartInColliders = autoSimulation = true;
			s_IgnoredLayers.Clear();
		}

		static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.isActiveAndEnabled) continue;
				if (c.isTrigger && !queriesHitTriggers) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				yield return c;
			}
		}

		/// <summary>
		/// Both colliders are compared as axis-aligned boxes, so two circles near each other on a
		/// diagonal can count as touching where Unity reports no contact.
		/// </summary>
		internal static bool Touch(Collider2D a, Collider2D b)
		{
			Bounds x = a.bounds, y = b.bounds;
			return Mathf.Abs(x.center.x - y.center.x) <= (x.size.x + y.size.x) * 0.5f && Mathf.Abs(x.center.y - y.center.y) <= (x.size.y + y.size.y) * 0.5f;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}
		/// <summary>
		/// minDepth and maxDepth are ignored here; Unity drops colliders whose z lies outside them.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) { return Raycast(origin, direction, distance, layerMask); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth) { return Raycast(origin, direction, distance, layerMask); }

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) { return RaycastAll(origin, direction, distance, layerMask); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth) { return RaycastAll(origin, direction, distance, layerMask); }
		// Hits sorted by distance; a zero direction finds the colliders under the origin.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 d = direction.sqrMagnitude > 1e-12f ? direction.normalized : Vector2.zero;
			float max = distance < 0f ? 0f : distance;
			foreach (Collider2D c in Colliders(layerMask))
			{
				if (!queriesStartInColliders && c.OverlapPoint(origin)) continue;
				Vector2 n;
				float t = d == Vector2.zero ? (c.OverlapPoint(origin) ? 0f : -1f) : c.Raycast(origin, d, max, out n);
				if (t < 0f) continue;
				Vector2 normal;
				if (d != Vector2.zero) c.Raycast(origin, d, max, out normal); else normal = Vector2.zero;
				RaycastHit2D h = new RaycastHit2D();
				h.collider = c;
				h.point = origin + d * t;
				h.normal = normal;
				h.distance = t;
				h.fraction = float.IsInfinity(max) || max <= 0f ? 0f : t / max;
				h.centroid = h.point;
				hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
			int n = Math.Min(all.Length, results.Length);
			Array.Copy(all, results, n);
			return n;
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return Linecast(start, end, DefaultRaycastLayers); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return Raycast(start, end - start, (end - start).magnitude, layerMask); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end) { return RaycastAll(start, end - start, (end - start).magnitude, DefaultRaycastLayers); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask) { return RaycastAll(start, end - start, (end - start).magnitude, layerMask); }

		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			foreach (Collider2D c in Colliders(layerMask)) if (c.OverlapPoint(point)) return c;
			return null;
		}
		public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			List<Collider2D> r = new List<Collider2D>();
			foreach (Collider2D c in Colliders(layerMask)) if (c.OverlapPoint(point)) r.Add(c);
			return r.ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircle(point, radius, DefaultRaycastLayers); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			foreach (Collider2D c in Colliders(layerMask)) if (c.OverlapCircle(point, radius)) return c;
			return null;
		}
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> r = new List<Collider2D>();
			foreach (Collider2D c in Colliders(layerMask)) if (c.OverlapCircle(point, radius)) r.Add(c);
			return r.ToArray();
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB) { return OverlapArea(pointA, pointB, DefaultRaycastLayers); }
		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
		{
			Collider2D[] all = OverlapAreaAll(pointA, pointB, layerMask);
			return all.Length > 0 ? all[0] : null;
		}
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) { return OverlapAreaAll(pointA, pointB, DefaultRaycastLayers); }
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
		{
			Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
			List<Collider2D> r = new List<Collider2D>();
			foreach (Collider2D c in Colliders(layerMask))
			{
				// Every collider, circles included, is tested by its bounding box, so a circle's
				// empty corners count as overlap; Unity tests the shape itself.
				Bounds b = c.bounds;
				if (b.min.x <= max.x && b.max.x >= min.x && b.min.y <= max.y && b.max.y >= min.y) r.Add(c);
			}
			return r.ToArray();
		}

		/// <summary>
		/// Both overloads do nothing and record nothing, unlike Unity, which stops contacts between
		/// the pair.
		/// </summary>
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { }
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore) { }
		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			long k = Math.Min(layer1, layer2) * 64L + Math.Max(layer1, layer2);
			if (ignore) s_IgnoredLayers.Add(k); else s_IgnoredLayers.Remove(k);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_IgnoredLayers.Contains(Math.Min(layer1, layer2) * 64L + Math.Max(layer1, layer2)); }
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		/// <summary>
		/// velocity changes at once here, while Unity applies the force during the next physics
		/// step.
		/// </summary>
		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force * (Time.fixedDeltaTime / (mass > 0f ? mass : 1f)); }
		public void MovePosition(Vector3 position) { transform.position = position; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>
		/// Bounds are the transform's position with its lossy scale as size, whatever the shape;
		/// Unity gives the bounds of the actual collider shape.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static void EngineReset() { gravity = new Vector3(0f, -9.81f, 0f); }
	}
}
