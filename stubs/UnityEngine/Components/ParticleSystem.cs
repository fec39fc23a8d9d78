// Stand-in for ParticleSystem and the modules src/ uses: no particles; it plays for its duration in simulated time (looping systems keep playing).
using System;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

	public sealed class ParticleSystem : Component
	{
		bool m_Playing, m_Paused, m_Emitting;
		float m_Start;      // Time.time at which playback time 0 was
		float m_PausedTime;
		float m_Duration = 5f;
		bool m_Loop = true;
		bool m_EmissionEnabled = true;
		float m_RateOverTime = 10f;
		float m_StartLifetime = 5f;
		float m_SimulationSpeed = 1f;
		Color m_StartColor = Color.white;
		bool m_PlayOnAwake = true;

		public struct MainModule
		{
			readonly ParticleSystem m_PS;
			internal MainModule(ParticleSystem ps) { m_PS = ps; }
			public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
			public bool loop { get { return m_PS.m_Loop; } set { m_PS.m_Loop = value; } }
			public bool playOnAwake { get { return m_PS.m_PlayOnAwake; } set { m_PS.m_PlayOnAwake = value; } }
			public float simulationSpeed { get { return m_PS.m_SimulationSpeed; } set { m_PS.m_SimulationSpeed = value; } }
			/// <summary>
			/// Only value.constant is kept, so a two-value curve comes back as its max alone,
			/// unlike Unity, which keeps the range.
			/// </summary>
			public MinMaxCurve startLifetime { get { return m_PS.m_StartLifetime; } set { m_PS.m_StartLifetime = value.constant; } }
			public MinMaxGradient startColor { get { return m_PS.m_StartColor; } set { m_PS.m_StartColor = value.color; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_PS;
			internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
			public bool enabled { get { return m_PS.m_EmissionEnabled; } set { m_PS.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_PS.m_RateOverTime; } set { m_PS.m_RateOverTime = value.constant; } }
		}

		public struct MinMaxCurve
		{
			public float constant;
			public float constantMin;
			public float constantMax;
			public MinMaxCurve(float constant) { this.constant = constant; constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		// Old API, kept as the callers use it.
		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
		public float emissionRate { get { return m_RateOverTime; } set { m_RateOverTime = value; } }

		float Elapsed { get { return m_Paused ? m_PausedTime : (Time.time - m_Start) * m_SimulationSpeed; } }

		public float time
		{
			get { return m_Playing || m_Paused ? (m_Loop ? Elapsed % Mathf.Max(m_Duration, 1e-4f) : Mathf.Min(Elapsed, m_Duration)) : 0f; }
			set { if (m_Paused) m_PausedTime = value; else m_Start = Time.time - value / Mathf.Max(m_SimulationSpeed, 1e-4f); }
		}

		// Playing until the emission ends and the last particle dies (duration + start lifetime), unless it loops.
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || !gameObject.activeInHierarchy) return false;
				return m_Loop && m_Emitting || Elapsed < (m_Emitting ? m_Duration : 0f) + m_StartLifetime;
			}
		}
		public bool isEmitting { get { return isPlaying && m_Emitting && (m_Loop || Elapsed < m_Duration); } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		/// <summary>
		/// An estimate, not a count: rate times the smaller of elapsed time and start lifetime, at
		/// least 1 while emitting, so rate 10 at 0.25 s gives 2; Unity counts live particles, which
		/// starts at 0.
		/// </summary>
		public int particleCount { get { return isEmitting && m_EmissionEnabled ? Mathf.Max(1, (int)(m_RateOverTime * Mathf.Min(Elapsed, m_StartLifetime))) : 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (m_Paused) { m_Paused = false; m_Start = Time.time - m_PausedTime / Mathf.Max(m_SimulationSpeed, 1e-4f); }
			else if (!isPlaying) { m_Start = Time.time; }
			m_Playing = true;
			m_Emitting = true;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
		}
		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { m_Playing = false; m_Paused = false; }
			else if (isPlaying && m_Emitting) { m_Emitting = false; m_Paused = false; m_Start = Time.time; } // the last particles live on for startLifetime
			if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false, stopBehavior);
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			if (m_Playing && !m_Paused) { m_PausedTime = Elapsed; m_Paused = true; }
			if (withChildren) foreach (ParticleSystem p in Children()) p.Pause(false);
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			if (m_Playing && !m_Emitting) m_Playing = false;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Clear(false);
		}
		// Fast-forwards by t seconds and leaves the system paused, as Unity does.
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			float start = restart || !(m_Playing || m_Paused) ? 0f : Elapsed;
			m_Playing = true;
			m_Emitting = true;
			m_Paused = true;
			m_PausedTime = start + t;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Simulate(t, false, restart);
		}
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// withChildren is ignored here; Unity also reports true while any child system is alive.
		/// </summary>
		public bool IsAlive(bool withChildren) { return isPlaying || m_Paused; }
		/// <summary>
		/// Emit spawns nothing and leaves particleCount unchanged, unlike Unity, which adds count
		/// particles at once.
		/// </summary>
		public void Emit(int count) { }

		ParticleSystem[] Children()
		{
			ParticleSystem[] all = GetComponentsInChildren<ParticleSystem>(true);
			return Array.FindAll(all, p => p != this);
		}
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}
