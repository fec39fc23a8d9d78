using System;
using UnityEngine;

namespace Belsadex.Bravetor.Core.Audio
{
	/// <summary>
	/// What to play and how: the clip path (relative to the category's folder unless told
	/// otherwise), an ID to stop it by, format, volume (0-100), loop, priority, delay, and where
	/// the clip comes from (Resources, the sounds or voices bundle, or a bundle of its own). The
	/// setters return the setup so calls chain; Play starts it.
	/// </summary>
	[Serializable]
	public class AudioSetup
	{
		public const string DEFAULT_SOUND_EXTENSION = "aif";
		public const string DEFAULT_VOICE_EXTENSION = "wav";

		public string path;
		public string id;
		public string extension;
		public AudioCategory category;
		public float volume = 100f;
		/// <summary>
		/// Percent this audio is turned down by while a voice plays (music under narration).
		/// </summary>
		public float reduceVolume = 0f;
		public bool loop = false;
		/// <summary>
		/// A voice does not start while a voice of higher priority plays.
		/// </summary>
		public int priority = 0;
		public float delay = 0f;

		[NonSerialized] private bool m_hasFromBundle = false;
		[NonSerialized] private bool m_fromBundle = false;
		[NonSerialized] private bool m_relativePath = true;
		[NonSerialized] private AssetBundle m_bundle;
		[NonSerialized] private AudioClip m_clip;

		public AudioSetup(string path, string id, string ext, AudioCategory category)
		{
			this.path = path ?? string.Empty;
			this.id = id ?? string.Empty;
			this.category = category;
			SetExtension(ext);
		}

		/// <summary>
		/// The ID given, or the path when none was given.
		/// </summary>
		public string Key
		{
			get { return string.IsNullOrEmpty(id) ? path : id; }
		}

		/// <summary>
		/// The clip, loaded on first use; null when it can't be found.
		/// </summary>
		public AudioClip clip
		{
			get
			{
				if (m_clip == null)
					m_clip = LoadClip();
				return m_clip;
			}
		}

		#region Fluent setters

		public AudioSetup SetID(string id)
		{
			this.id = id ?? string.Empty;
			return this;
		}

		public AudioSetup SetClip(AudioClip clip)
		{
			m_clip = clip;
			return this;
		}

		public AudioSetup SetFormat(AudioFormat format)
		{
			SetExtension(format.ToString());
			return this;
		}

		/// <summary>
		/// 0 (silent) to 100 (full).
		/// </summary>
		public AudioSetup SetVolume(float volume)
		{
			this.volume = Mathf.Clamp(volume, 0f, 100f);
			return this;
		}

		public AudioSetup ReduceVolume(float percent)
		{
			reduceVolume = Mathf.Clamp(percent, 0f, 100f);
			return this;
		}

		public AudioSetup Loop(bool loop = true)
		{
			this.loop = loop;
			return this;
		}

		public AudioSetup SetPriority(int priority)
		{
			this.priority = priority;
			return this;
		}

		public AudioSetup SetDelay(float delay)
		{
			this.delay = Mathf.Max(0f, delay);
			return this;
		}

		/// <summary>
		/// True: from a bundle; false: from Resources. Unset, the engine's defaultFromBundle
		/// decides.
		/// </summary>
		public AudioSetup SetFromBundle(bool fromBundle)
		{
			m_hasFromBundle = true;
			m_fromBundle = fromBundle;
			m_clip = null;
			return this;
		}

		/// <summary>
		/// Loads from this bundle instead of the engine's sounds or voices bundle.
		/// </summary>
		public AudioSetup SetBundle(AssetBundle bundle)
		{
			m_bundle = bundle;
			if (m_hasFromBundle && m_fromBundle)
				m_clip = null;
			return this;
		}

		/// <summary>
		/// False: the path is the clip's full name in the bundle (without extension), not a
		/// path under the category's folder.
		/// </summary>
		public AudioSetup SetRelativePath(bool relative)
		{
			m_relativePath = relative;
			return this;
		}

		#endregion

		/// <summary>
		/// True when the clip can be found.
		/// </summary>
		public bool IsValid()
		{
			return clip != null;
		}

		/// <summary>
		/// Seconds from Play to the end: the delay plus the clip's length (0 without a clip).
		/// </summary>
		public float GetLength()
		{
			AudioClip c = clip;
			return c != null ? delay + c.length : 0f;
		}

		public Audio Play()
		{
			return Play(false);
		}

		/// <summary>
		/// Plays it. With unique, an audio of the same category and ID that still plays is kept
		/// and returned instead of starting another.
		/// </summary>
		public Audio Play(bool unique)
		{
			return AudioEngine.instance.Play(this, unique);
		}

		#region Loading

		private void SetExtension(string ext)
		{
			ext = (ext ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant();
			if (ext.Length == 0)
				ext = category == AudioCategory.sound ? DEFAULT_SOUND_EXTENSION : DEFAULT_VOICE_EXTENSION;
			if (ext != extension)
				m_clip = null;
			extension = ext;
		}

		/// <summary>
		/// Name of the clip inside a bundle, e.g. "Assets/Audio/Voices/Resources/en/Other/41.mp3".
		/// </summary>
		public string GetBundleAssetName()
		{
			if (!m_relativePath)
				return path + "." + extension;

			AudioEngine engine = AudioEngine.instance;
			if (category == AudioCategory.sound)
				return engine.bundlePathSounds + path + "." + extension;
			return engine.bundlePathVoices + Voices.lang + "/" + path + "." + extension;
		}

		/// <summary>
		/// Path for Resources.Load: sounds by their path, voices under their language folder.
		/// </summary>
		public string GetResourcesPath()
		{
			if (!m_relativePath || category == AudioCategory.sound)
				return path;
			return Voices.lang + "/" + path;
		}

		private AudioClip LoadClip()
		{
			AudioEngine engine = AudioEngine.instance;
			bool fromBundle = m_hasFromBundle ? m_fromBundle : engine.defaultFromBundle;
			AudioClip result = null;

			if (fromBundle)
			{
				AssetBundle bundle = m_bundle;
				if (bundle == null)
					bundle = engine.GetBundle(category);
				if (bundle != null)
					result = bundle.LoadAsset<AudioClip>(GetBundleAssetName());
			}

			// Resources holds the same folders as the sounds and voices bundles.
			if (result == null && !string.IsNullOrEmpty(path))
				result = Resources.Load<AudioClip>(GetResourcesPath());

			if (result == null)
				DebugSystem.LogWarning("AudioEngine: clip not found " + path);
			return result;
		}

		#endregion
	}
}
