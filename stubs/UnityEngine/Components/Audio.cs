// Stand-in for AudioSource, AudioClip and AudioListener: no sound; a source plays for its clip's length in simulated time (Time.time).
using System;

namespace UnityEngine
{
	public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public sealed class AudioClip : Object
	{
		int m_Samples = 44100, m_Channels = 1, m_Frequency = 44100;

		// Stand-in only: blank placeholders (Resources.Load, asset bundles, WWW) last one second.
		public AudioClip() { }

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public AudioClipLoadType loadType { get { return AudioClipLoadType.DecompressOnLoad; } }
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public bool preloadAudioData { get { return true; } }
		public bool loadInBackground { get { return false; } }
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
		/// <summary>
		/// GetData only zeroes the whole buffer and SetData keeps nothing, whereas Unity reads and
		/// writes the clip's real samples starting at offsetSamples.
		/// </summary>
		public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
		public bool SetData(float[] data, int offsetSamples) { return true; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Channels = Math.Max(1, channels), m_Frequency = Math.Max(1, frequency) };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Playing, m_Paused;
		float m_Start;          // Time.time at which the clip's position 0 was (or will be) reached
		float m_PausedPosition; // clip position at Pause
		float m_OneShotsUntil = float.NegativeInfinity;
		float m_Pitch = 1f;
		float m_Volume = 1f;

		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool bypassEffects;
		public bool ignoreListenerPause;
		public bool ignoreListenerVolume;
		public float spatialBlend;
		public float panStereo;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float dopplerLevel = 1f;
		public int priority = 128;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		public AudioClip clip { get { return m_Clip; } set { if (value != m_Clip) { m_Clip = value; m_Playing = false; m_Paused = false; } } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }

		float Now { get { return Time.time; } }
		/// <summary>
		/// A negative pitch runs the clock forward at its absolute value, while Unity plays the
		/// clip backwards.
		/// </summary>
		float Rate { get { return Mathf.Abs(m_Pitch) > 0f ? Mathf.Abs(m_Pitch) : 0f; } }
		float ClipLength { get { return m_Clip != null ? m_Clip.length : 0f; } }

		// Seconds of the clip played so far (unwrapped).
		float Elapsed
		{
			get
			{
				if (m_Paused) return m_PausedPosition;
				return Mathf.Max(0f, (Now - m_Start) * Rate);
			}
		}

		bool ClipPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || m_Clip == null) return false;
				if (Now < m_Start) return true; // scheduled by PlayDelayed: Unity reports it as playing
				if (loop) return true;
				return Rate > 0f ? Elapsed < ClipLength : true;
			}
		}

		public bool isPlaying { get { return isActiveAndEnabled && (ClipPlaying || (!m_Paused && Now < m_OneShotsUntil)); } }

		public float time
		{
			get
			{
				if (!m_Playing && !m_Paused) return 0f;
				float e = Elapsed;
				float l = ClipLength;
				if (l <= 0f) return 0f;
				return loop ? e % l : Mathf.Min(e, l);
			}
			set
			{
				float v = Mathf.Clamp(value, 0f, ClipLength);
				if (m_Paused) m_PausedPosition = v;
				else m_Start = Now - (Rate > 0f ? v / Rate : 0f);
			}
		}
		public int timeSamples
		{
			get { return m_Clip != null ? (int)(time * m_Clip.frequency) : 0; }
			set { if (m_Clip != null) time = (float)value / m_Clip.frequency; }
		}

		public void Play() { Play(0f); }
		void Play(float delaySeconds)
		{
			// A missing clip or an inactive source makes Play return silently; Unity also skips
			// playback but logs a warning for a disabled source.
			if (m_Clip == null || !isActiveAndEnabled) return;
			m_Playing = true;
			m_Paused = false;
			m_Start = Now + Mathf.Max(0f, delaySeconds);
		}
		public void PlayDelayed(float delay) { Play(delay); }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !isActiveAndEnabled) return;
			float end = Now + (Rate > 0f ? clip.length / Rate : clip.length);
			if (end > m_OneShotsUntil) m_OneShotsUntil = end;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_OneShotsUntil = float.NegativeInfinity;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_PausedPosition = Elapsed;
			m_Paused = true;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_Start = Now - (Rate > 0f ? m_PausedPosition / Rate : 0f);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.spatialBlend = 1f;
			s.volume = volume;
			s.Play();
			Destroy(go, clip.length);
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_Volume = 1f;
		public static float volume { get { return s_Volume; } set { s_Volume = Mathf.Clamp01(value); } }
		public static bool pause;
		static void EngineReset() { s_Volume = 1f; pause = false; }
	}
}
