using System;
using UnityEngine;

namespace Belsadex.Bravetor.Core.Audio
{
	/// <summary>
	/// One play of an AudioSetup on one of the engine's AudioSources. It waits out the setup's
	/// delay, plays, and ends when the source stops or when it is stopped.
	/// </summary>
	public class Audio
	{
		public AudioSetup settings;
		public AudioSource source;

		internal float startTime;
		internal bool started = false;
		internal bool stopped = false;
		internal bool finished = false;
		internal Action<Audio> onEnd;

		internal Audio(AudioSetup settings)
		{
			this.settings = settings;
		}

		/// <summary>
		/// Seconds from Play to the end: delay plus clip length (0 without a clip).
		/// </summary>
		public float GetLength()
		{
			return settings.GetLength();
		}

		/// <summary>
		/// True while waiting for its delay or playing.
		/// </summary>
		public bool IsPlaying()
		{
			return !finished;
		}

		public void Stop()
		{
			AudioEngine.instance.Stop(this);
		}
	}
}
