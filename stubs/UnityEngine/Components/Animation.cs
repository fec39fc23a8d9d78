// Stand-in for Animator, Animation and their assets: nothing moves; they record the states, triggers and parameters they are given, and a state's time runs with simulated time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	public class Motion : Object { }

	public sealed class AnimationClip : Motion
	{
		float m_Length = 1f;
		public AnimationClip() { }
		// Placeholder clips last one second; the stand-in lets a test or the example set another length.
		public float length { get { return m_Length; } set { m_Length = value; } }
		public float frameRate = 60f;
		public WrapMode wrapMode;
		public bool legacy;
		public bool isLooping { get { return wrapMode == WrapMode.Loop; } }
		public AnimationEvent[] events = new AnimationEvent[0];
		public void AddEvent(AnimationEvent evt) { Array.Resize(ref events, events.Length + 1); events[events.Length - 1] = evt; }
	}

	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public class RuntimeAnimatorController : Object
	{
		// Stand-in only: the clips the example gives a controller (a placeholder has none).
		public AnimationClip[] clips = new AnimationClip[0];
		public AnimationClip[] animationClips { get { return clips; } }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime, m_Length, m_Speed;
		internal bool m_Loop;

		// The stand-in has no state machine: a state's tag is its name.
		public bool IsName(string name) { return m_Name != null && (name == m_Name || name.EndsWith("." + m_Name, StringComparison.Ordinal)); }
		public bool IsTag(string tag) { return m_Name != null && tag == m_Name; }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_Name); } }
		public int shortNameHash { get { return Animator.StringToHash(m_Name); } }
		public int nameHash { get { return fullPathHash; } }
		public int tagHash { get { return shortNameHash; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return m_Speed; } }
		public float speedMultiplier { get { return 1f; } }
		public bool loop { get { return m_Loop; } }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		HashSet<string> m_Triggers = new HashSet<string>();
		List<string> m_History = new List<string>();
		Owner m_Own;
		Dictionary<string, float> Floats { get { Own(); return m_Floats; } }
		Dictionary<string, int> Ints { get { Own(); return m_Ints; } }
		Dictionary<string, bool> Bools { get { Own(); return m_Bools; } }
		HashSet<string> Triggers { get { Own(); return m_Triggers; } }

		public Animator() { m_Own = new Owner(this); }
		// A clone starts with the parameters copied, as Unity's Instantiate does, but its own collections.
		void Own()
		{
			if (Owner.Mine(ref m_Own, this)) return;
			m_Floats = new Dictionary<string, float>(m_Floats);
			m_Ints = new Dictionary<string, int>(m_Ints);
			m_Bools = new Dictionary<string, bool>(m_Bools);
			m_Triggers = new HashSet<string>(m_Triggers);
			m_History = new List<string>();
		}

		string m_State;
		float m_StateStart;      // Time.time when the state's time was last rebased
		float m_StateBase;       // normalized time at the rebase
		float m_Speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		public bool applyRootMotion;
		public bool keepAnimatorControllerStateOnDisable;
		public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;
		public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
		public bool isInitialized { get { return true; } }
		public bool hasBoundPlayables { get { return runtimeAnimatorController != null; } }
		public int layerCount { get { return 1; } }

		// Stand-in only: every trigger set, in order, and the state last played.
		public List<string> triggerHistory { get { Own(); return m_History; } }
		public string currentStateName { get { return m_State; } }

		public float speed
		{
			get { return m_Speed; }
			set { Rebase(); m_Speed = value; }
		}

		public static int StringToHash(string name)
		{
			if (name == null) return 0;
			int h = 0;
			unchecked { foreach (char c in name) h = h * 31 + c; }
			lock (s_Names) s_Names[h] = name;
			return h;
		}
		static string NameOf(int hash) { string n; lock (s_Names) return s_Names.TryGetValue(hash, out n) ? n : hash.ToString(); }

		public void SetFloat(string name, float value) { Floats[name] = value; }
		/// <summary>
		/// The damped overload sets the value at once and ignores dampTime and deltaTime, whereas
		/// Unity moves the parameter toward the value over dampTime.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { Floats[name] = value; }
		public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
		public float GetFloat(string name) { float v; return Floats.TryGetValue(name, out v) ? v : 0f; }
		public float GetFloat(int id) { return GetFloat(NameOf(id)); }
		public void SetInteger(string name, int value) { Ints[name] = value; }
		public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
		public int GetInteger(string name) { int v; return Ints.TryGetValue(name, out v) ? v : 0; }
		public int GetInteger(int id) { return GetInteger(NameOf(id)); }
		public void SetBool(string name, bool value) { Bools[name] = value; }
		public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
		// As in Unity, GetBool also reads a trigger.
		public bool GetBool(string name) { bool v; return Bools.TryGetValue(name, out v) ? v : Triggers.Contains(name); }
		public bool GetBool(int id) { return GetBool(NameOf(id)); }
		public void SetTrigger(string name) { Triggers.Add(name); m_History.Add(name); }
		public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
		public void ResetTrigger(string name) { Triggers.Remove(name); }
		public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName != m_State || !float.IsNegativeInfinity(normalizedTime))
			{
				m_State = stateName;
				m_StateBase = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
				m_StateStart = Time.time;
			}
		}
		public void Play(int stateNameHash) { Play(NameOf(stateNameHash)); }
		public void Play(int stateNameHash, int layer) { Play(NameOf(stateNameHash), layer); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { Play(NameOf(stateNameHash), layer, normalizedTime); }
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / StateLength(stateName));
		}
		/// <summary>
		/// Every cross-fade switches straight into the state, with no transition and the duration
		/// ignored, so IsInTransition stays false; Unity blends the two states over the given
		/// duration.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer, 0f); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateName, layer, normalizedTimeOffset); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration) { CrossFade(NameOf(stateHashName), normalizedTransitionDuration); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(stateName, -1, 0f); }

		/// <summary>
		/// These give fixed answers: HasState is true for any id, and there is a single layer named
		/// Base Layer at index 0 with weight 1, so SetLayerWeight has no effect; Unity answers from
		/// the controller's real states and layers.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return true; }
		public string GetLayerName(int layerIndex) { return "Base Layer"; }
		public int GetLayerIndex(string layerName) { return 0; }
		public float GetLayerWeight(int layerIndex) { return 1f; }
		public void SetLayerWeight(int layerIndex, float weight) { }
		public bool IsInTransition(int layerIndex) { return false; }

		// Forgets the state and parameters, as after a fresh bind.
		public void Rebind()
		{
			Floats.Clear(); Ints.Clear(); Bools.Clear(); Triggers.Clear();
			m_State = null; m_StateBase = 0f; m_StateStart = Time.time;
		}
		// Advances the state's time by deltaTime (on top of simulated time).
		public void Update(float deltaTime) { m_StateBase += deltaTime * m_Speed / StateLength(m_State); }
		public void StopPlayback() { }
		public void StartPlayback() { }

		float StateLength(string state)
		{
			if (runtimeAnimatorController != null && state != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
					if (c != null && c.name == state && c.length > 0f) return c.length;
			return 1f;
		}

		float NormalizedTime { get { return m_StateBase + (Time.time - m_StateStart) * m_Speed / StateLength(m_State); } }
		void Rebase() { m_StateBase = NormalizedTime; m_StateStart = Time.time; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// In the result, loop is always false and speedMultiplier is always 1, whereas Unity
			// reports whether the clip loops and the state's multiplier parameter.
			AnimatorStateInfo i = new AnimatorStateInfo();
			i.m_Name = m_State;
			i.m_Length = StateLength(m_State);
			i.m_Speed = m_Speed;
			i.m_NormalizedTime = m_State != null ? NormalizedTime : 0f;
			return i;
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (runtimeAnimatorController != null && m_State != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
					if (c != null && c.name == m_State) return new[] { new AnimatorClipInfo { clip = c, weight = 1f } };
			return new AnimatorClipInfo[0];
		}
	}

	public class Avatar : Object { }

	public sealed class AnimationState
	{
		internal float m_Start;
		internal bool m_Playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled;
		public float weight = 1f;
		public float speed = 1f;
		public WrapMode wrapMode = WrapMode.Default;
		public int layer;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time
		{
			get { return m_Playing ? (Time.time - m_Start) * speed : 0f; }
			set { m_Start = Time.time - (speed != 0f ? value / speed : 0f); }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	// Legacy Animation: plays its clips for their length in simulated time (Loop and PingPong keep playing).
	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;
		Owner m_Own;

		public Animation() { m_Own = new Owner(this); }
		// A clone gets its own states for the same clips, not playing.
		List<AnimationState> States
		{
			get
			{
				if (!Owner.Mine(ref m_Own, this))
					m_States = m_States.ConvertAll(o => new AnimationState { name = o.name, clip = o.clip, wrapMode = o.wrapMode, speed = o.speed, layer = o.layer, weight = o.weight });
				return m_States;
			}
		}

		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		public bool animatePhysics;
		public AnimatorCullingMode cullingType;
		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }

		AnimationState GetState(string name) { return States.Find(s => s.name == name); }

		public AnimationState this[string name] { get { return GetState(name); } }
		public int GetClipCount() { return States.Count; }
		public AnimationClip GetClip(string name) { AnimationState s = GetState(name); return s != null ? s.clip : null; }
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = GetState(newName);
			if (s == null) { s = new AnimationState { name = newName }; States.Add(s); }
			s.clip = clip;
			s.wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}
		public void RemoveClip(string clipName) { States.RemoveAll(s => s.name == clipName); }

		bool StatePlaying(AnimationState s)
		{
			if (!s.m_Playing) return false;
			WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
			return s.time < s.length;
		}

		public bool isPlaying { get { return isActiveAndEnabled && States.Exists(StatePlaying); } }
		public bool IsPlaying(string name) { AnimationState s = GetState(name); return s != null && isActiveAndEnabled && StatePlaying(s); }

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		// The stand-in has no clip files: a name it does not hold gets a one-second placeholder clip.
		public bool Play(string animation, PlayMode mode)
		{
			// For a name the component does not hold, Unity's Play returns false instead of adding
			// a clip.
			if (!isActiveAndEnabled || animation == null) return false;
			AnimationState s = GetState(animation);
			if (s == null) { AddClip(new AnimationClip { name = animation }, animation); s = GetState(animation); }
			// Every other state stops whatever the PlayMode and layer, while Unity's StopSameLayer
			// stops only the states on the same layer.
			foreach (AnimationState o in States) if (o != s) { o.m_Playing = false; o.enabled = false; }
			s.m_Playing = true;
			s.enabled = true;
			s.m_Start = Time.time;
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		/// <summary>
		/// The clip starts at once, whereas Unity queues it to start after the animations already
		/// playing have ended.
		/// </summary>
		public AnimationState PlayQueued(string animation) { Play(animation); return GetState(animation); }
		public void Stop() { foreach (AnimationState s in States) { s.m_Playing = false; s.enabled = false; } }
		public void Stop(string name) { AnimationState s = GetState(name); if (s != null) { s.m_Playing = false; s.enabled = false; } }
		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = GetState(name); if (s != null) s.time = 0f; }
		/// <summary>
		/// Sample does nothing here, where Unity applies the current states' poses at once.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
	}
}
