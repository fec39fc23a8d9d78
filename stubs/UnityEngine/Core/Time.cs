// Stand-in for UnityEngine.Time: simulated time, a fixed step per frame (Engine.FrameTime).
namespace UnityEngine
{
	public static class Time
	{
		internal static double m_Time, m_UnscaledTime, m_Realtime, m_LevelLoadTime;
		internal static float m_DeltaTime, m_UnscaledDeltaTime;
		internal static int m_FrameCount;
		static float s_TimeScale = 1f;

		internal static void Reset()
		{
			m_Time = m_UnscaledTime = m_Realtime = m_LevelLoadTime = 0;
			m_DeltaTime = m_UnscaledDeltaTime = 0f;
			m_FrameCount = 0;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 0.3333333f;
		}
		internal static void Advance(float frameTime)
		{
			m_FrameCount++;
			m_UnscaledDeltaTime = frameTime;
			m_DeltaTime = frameTime * s_TimeScale;
			m_Time += m_DeltaTime;
			m_UnscaledTime += frameTime;
			m_Realtime += frameTime;
		}

		public static float time { get { return (float)m_Time; } }
		public static double timeAsDouble { get { return m_Time; } }
		public static float deltaTime { get { return m_DeltaTime; } }
		public static float unscaledTime { get { return (float)m_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return m_UnscaledDeltaTime; } }
		/// <summary>
		/// No smoothing here: equal to deltaTime, where Unity averages it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return m_DeltaTime; } }
		public static float timeSinceLevelLoad { get { return (float)(m_Time - m_LevelLoadTime); } }
		/// <summary>
		/// Grows by the simulated frame time, not by the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)m_Realtime; } }
		public static int frameCount { get { return m_FrameCount; } }
		public static float fixedTime { get { return (float)m_Time; } }
		public static float fixedUnscaledTime { get { return (float)m_UnscaledTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}
	}
}
