// Stand-in for UnityEngine.Input, Touch and Gyroscope: input values the stand-in holds, which a test may set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
	}

	public class Gyroscope
	{
		internal Gyroscope() { }
		public Vector3 userAcceleration { get; internal set; }
		public Vector3 gravity { get; internal set; }
		public Vector3 rotationRate { get; internal set; }
		public Quaternion attitude { get; internal set; } = Quaternion.identity;
		public bool enabled { get; set; }
		public float updateInterval { get; set; }
	}

	public static class Input
	{
		// A press or release lasts one frame: the first frame in which it is read (Engine.FrameCount),
		// and it is dropped if a whole frame passes without a read.
		class Edge
		{
			readonly int setFrame = Engine.FrameCount;
			int boundFrame = -1;

			public bool Active()
			{
				int now = Engine.FrameCount;
				if (boundFrame < 0)
				{
					if (now > setFrame + 1) return false;
					boundFrame = now;
				}
				return boundFrame == now;
			}
		}

		static Touch[] s_Touches = new Touch[0];
		static Vector3 s_MousePosition;
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, Edge> s_Down = new Dictionary<KeyCode, Edge>();
		static readonly Dictionary<KeyCode, Edge> s_Up = new Dictionary<KeyCode, Edge>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3 s_Acceleration = new Vector3(0f, 0f, -1f);
		static Gyroscope s_Gyro = new Gyroscope();

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get { return true; } }
		public static bool mousePresent { get { return true; } }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static Vector3 acceleration { get { return s_Acceleration; } }
		public static Gyroscope gyro { get { return s_Gyro; } }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { Edge e; return s_Down.TryGetValue(key, out e) && e.Active(); }
		public static bool GetKeyUp(KeyCode key) { Edge e; return s_Up.TryGetValue(key, out e) && e.Active(); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return s_Held.Count > 0; } }

		public static bool anyKeyDown
		{
			get
			{
				foreach (Edge e in s_Down.Values) if (e.Active()) return true;
				return false;
			}
		}

		public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		// ---- Stand-in only: what a test or the example sets ----

		public static void SetTouches(params Touch[] touches) { s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

		// One touch at a position in the given phase (the finger's id is 0).
		public static void SetTouch(Vector2 position, TouchPhase phase) { SetTouches(new Touch { position = position, rawPosition = position, phase = phase, tapCount = 1 }); }

		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }

		// Moves the mouse and holds or releases its left button (a press or release shows in GetMouseButtonDown/Up for one frame).
		public static void SetMouse(Vector3 position, bool leftButtonHeld)
		{
			s_MousePosition = position;
			SetMouseButton(0, leftButtonHeld);
		}

		public static void SetMouseButton(int button, bool held) { SetKey(KeyCode.Mouse0 + button, held); }

		public static void SetKey(KeyCode key, bool held)
		{
			if (held && s_Held.Add(key)) s_Down[key] = new Edge();
			else if (!held && s_Held.Remove(key)) s_Up[key] = new Edge();
		}

		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
		public static void SetAcceleration(Vector3 value) { s_Acceleration = value; }
		public static void SetGyroUserAcceleration(Vector3 value) { s_Gyro.userAcceleration = value; }

		// Called by Engine.Reset: no touches, no keys or buttons, mouse at the origin, device lying flat.
		static void EngineReset()
		{
			s_Touches = new Touch[0];
			s_MousePosition = Vector3.zero;
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_Axes.Clear();
			s_Acceleration = new Vector3(0f, 0f, -1f);
			s_Gyro = new Gyroscope();
			multiTouchEnabled = true;
		}
	}
}
