using System.Collections.Generic;
using Belsadex.Bravetor.Model;
using UnityEngine;

namespace Belsadex.Bravetor.Core.Audio
{
	/// <summary>
	/// The app's audio player: one GameObject, kept across scenes, with a pool of AudioSources.
	/// Sound and Voice build a setup (clip from Resources, or from the sounds and voices bundles
	/// once a game turns defaultFromBundle on) that Play starts; audios are stopped by ID or by
	/// category, and each category has its own volume. A voice cuts off the voice playing unless
	/// that one has a higher priority, in which case the new one does not play.
	/// </summary>
	public class AudioEngine : MonoBehaviour
	{
		private static AudioEngine s_instance;

		/// <summary>
		/// Volume of each category, 0-100, indexed by AudioCategory.
		/// </summary>
		private static readonly float[] s_categoryVolume = new float[] { 100f, 100f };

		public bool defaultFromBundle = false;
		public string bundlePathVoices = "Assets/Audio/Voices/Resources/";
		public string bundlePathSounds = "Assets/Audio/Sounds/Resources/";
		public AssetBundle bundleSounds;
		public AssetBundle bundleVoices;

		private readonly List<AudioSource> m_freeSources = new List<AudioSource>();
		private readonly List<Audio> m_audios = new List<Audio>();
		private readonly List<AudioSequence> m_sequences = new List<AudioSequence>();

		public static AudioEngine instance
		{
			get
			{
				if (s_instance == null)
				{
					GameObject go = new GameObject("AudioEngine");
					s_instance = go.AddComponent<AudioEngine>();
				}
				return s_instance;
			}
		}

		private void Awake()
		{
			if (s_instance != null && s_instance != this)
			{
				Destroy(gameObject);
				return;
			}
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		private void OnDestroy()
		{
			if (s_instance == this)
				s_instance = null;
		}

		#region Builders

		public static AudioSetup Sound(string path, string id = "", string ext = "")
		{
			return new AudioSetup(path, id, ext, AudioCategory.sound);
		}

		public static AudioSetup Voice(string path, string id = "", string ext = "")
		{
			return new AudioSetup(path, id, ext, AudioCategory.voice);
		}

		public static AudioSequence SoundSequence(string id)
		{
			return new AudioSequence(id, AudioCategory.sound);
		}

		public static AudioSequence VoiceSequence(string id)
		{
			return new AudioSequence(id, AudioCategory.voice);
		}

		#endregion

		#region Stop

		/// <summary>
		/// Stops the sounds and sound sequences with this ID.
		/// </summary>
		public static void StopSound(string id)
		{
			if (s_instance != null)
				s_instance.StopByID(AudioCategory.sound, id);
		}

		/// <summary>
		/// Stops the voices and voice sequences with this ID.
		/// </summary>
		public static void StopVoice(string id)
		{
			if (s_instance != null)
				s_instance.StopByID(AudioCategory.voice, id);
		}

		public static void StopAllSounds()
		{
			if (s_instance != null)
				s_instance.StopCategory(AudioCategory.sound);
		}

		public static void StopAllVoices()
		{
			if (s_instance != null)
				s_instance.StopCategory(AudioCategory.voice);
		}

		public static void StopAll()
		{
			StopAllSounds();
			StopAllVoices();
		}

		#endregion

		#region Volume

		/// <summary>
		/// Volume of a whole category, 0-100; it scales every audio of it, the playing ones too.
		/// </summary>
		public static void SetVolume(AudioCategory category, float volume)
		{
			s_categoryVolume[(int)category] = Mathf.Clamp(volume, 0f, 100f);
		}

		public static float GetVolume(AudioCategory category)
		{
			return s_categoryVolume[(int)category];
		}

		#endregion

		/// <summary>
		/// The bundle a category loads from: the one set here, else the group loaded by
		/// ResourcesMgr.
		/// </summary>
		public AssetBundle GetBundle(AudioCategory category)
		{
			AssetBundle bundle = category == AudioCategory.sound ? bundleSounds : bundleVoices;
			if (bundle == null)
				bundle = ResourcesMgr.instance.GetBundle(category == AudioCategory.sound ? Bundle.Type.sounds : Bundle.Type.voices);
			return bundle;
		}

		#region Playing

		internal Audio Play(AudioSetup setup, bool unique)
		{
			Audio audio = new Audio(setup);

			if (unique)
			{
				Audio same = m_audios.Find(a => !a.finished && a.settings.category == setup.category && a.settings.Key == setup.Key);
				if (same != null)
					return same;
			}

			if (setup.clip == null)
			{
				audio.finished = true;
				return audio;
			}

			if (setup.category == AudioCategory.voice)
			{
				bool blocked = m_audios.Exists(a => !a.finished && a.settings.category == AudioCategory.voice && a.settings.priority > setup.priority);
				if (blocked)
				{
					audio.stopped = true;
					audio.finished = true;
					return audio;
				}
				List<Audio> voices = m_audios.FindAll(a => !a.finished && a.settings.category == AudioCategory.voice);
				for (int i = 0; i < voices.Count; i++)
					Stop(voices[i]);
			}

			audio.startTime = Time.time + setup.delay;
			m_audios.Add(audio);
			if (setup.delay <= 0f)
				StartAudio(audio);
			return audio;
		}

		internal void Play(AudioSequence sequence)
		{
			if (m_sequences.Contains(sequence))
				sequence.End();
			else
				m_sequences.Add(sequence);
			sequence.Begin();
			if (!sequence.IsPlaying())
				m_sequences.Remove(sequence);
		}

		internal void Stop(Audio audio)
		{
			if (audio.finished)
				return;
			audio.stopped = true;
			Finish(audio);
		}

		internal void Stop(AudioSequence sequence)
		{
			m_sequences.Remove(sequence);
			sequence.End();
		}

		private void StopByID(AudioCategory category, string id)
		{
			List<AudioSequence> sequences = m_sequences.FindAll(s => s.category == category && s.id == id);
			for (int i = 0; i < sequences.Count; i++)
				Stop(sequences[i]);

			List<Audio> audios = m_audios.FindAll(a => !a.finished && a.settings.category == category && a.settings.Key == id);
			for (int i = 0; i < audios.Count; i++)
				Stop(audios[i]);
		}

		private void StopCategory(AudioCategory category)
		{
			List<AudioSequence> sequences = m_sequences.FindAll(s => s.category == category);
			for (int i = 0; i < sequences.Count; i++)
				Stop(sequences[i]);

			List<Audio> audios = m_audios.FindAll(a => !a.finished && a.settings.category == category);
			for (int i = 0; i < audios.Count; i++)
				Stop(audios[i]);
		}

		private void StartAudio(Audio audio)
		{
			AudioSource source = GetSource();
			audio.source = source;
			audio.started = true;
			source.clip = audio.settings.clip;
			source.loop = audio.settings.loop;
			source.volume = GetSourceVolume(audio);
			source.Play();
		}

		private void Finish(Audio audio)
		{
			audio.finished = true;
			m_audios.Remove(audio);
			if (audio.source != null)
			{
				audio.source.Stop();
				audio.source.clip = null;
				m_freeSources.Add(audio.source);
			}

			if (audio.onEnd != null)
				audio.onEnd(audio);
		}

		private AudioSource GetSource()
		{
			AudioSource source;
			if (m_freeSources.Count > 0)
			{
				source = m_freeSources[m_freeSources.Count - 1];
				m_freeSources.RemoveAt(m_freeSources.Count - 1);
			}
			else
			{
				source = gameObject.AddComponent<AudioSource>();
			}
			return source;
		}

		/// <summary>
		/// The setup's volume scaled by its category's volume, turned down while a voice plays
		/// when the setup asks for it.
		/// </summary>
		private float GetSourceVolume(Audio audio)
		{
			AudioSetup setup = audio.settings;
			float volume = setup.volume / 100f * s_categoryVolume[(int)setup.category] / 100f;
			if (setup.reduceVolume > 0f && setup.category != AudioCategory.voice && IsVoicePlaying())
				volume *= 1f - setup.reduceVolume / 100f;
			return Mathf.Clamp01(volume);
		}

		private bool IsVoicePlaying()
		{
			return m_audios.Exists(a => a.started && !a.finished && a.settings.category == AudioCategory.voice);
		}

		private void Update()
		{
			List<Audio> audios = new List<Audio>(m_audios);
			for (int i = 0; i < audios.Count; i++)
			{
				Audio audio = audios[i];
				if (audio.finished)
					continue;

				if (!audio.started)
				{
					if (Time.time >= audio.startTime)
						StartAudio(audio);
				}
				else if (!audio.source.isPlaying)
				{
					Finish(audio);
				}
				else
				{
					audio.source.volume = GetSourceVolume(audio);
				}
			}

			List<AudioSequence> sequences = new List<AudioSequence>(m_sequences);
			for (int i = 0; i < sequences.Count; i++)
			{
				if (!sequences[i].Step())
					m_sequences.Remove(sequences[i]);
			}
		}

		#endregion
	}
}
