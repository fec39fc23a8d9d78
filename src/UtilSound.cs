/*
 * A singleton sound player that survives scene loads and runs two kinds of playback. Sounds with
 * eReduceVolume priority each get a child GameObject with its own AudioSource. Those objects are
 * tracked in reduceVolumeSounds, with their volumes in originalSoundsVolume at the same index, and
 * non-looping ones are destroyed by a coroutine after their length. Other sounds are GameSound
 * sequences played on two alternating AudioSources, with Update moving to the next clip after each
 * clip's length plus its gap. A new sequence replaces the current one unless the current has a
 * higher priority. Static helpers load clips from Resources, from bundles through ResourcesMgr, or
 * through Voices, then pass them to the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belsadex.Bravetor.Core.Audio;

[RequireComponent(typeof(AudioSource))]
public class UtilSound : MonoBehaviour
{
	/// <summary>
	/// Seconds left before Update starts the next clip of the current sequence.
	/// </summary>
	private float _timeNextSound;

	/// <summary>
	/// Index of the clip now playing in _soundPlaying.clips. Its parity also chooses between the
	/// two AudioSources.
	/// </summary>
	private int _numCurrentClip;

	public UtilSound.GameSound _soundPlaying;

	[Header("Parameters")]
	public bool normalizeSounds = true;

	private AudioSource aSource;

	/// <summary>
	/// Parallel to originalSoundsVolume: every add and remove touches both lists at the same index
	/// so that volumes stay paired with their objects.
	/// </summary>
	private List<GameObject> reduceVolumeSounds;

	private List<float> originalSoundsVolume;

	private AudioSource audioSource;

	private AudioSource audioSource2;

	public static UtilSound instance { get; set; }

	private AudioSource currentAudio
	{
		get
		{
			// Even indices use audioSource and odd ones use audioSource2. For example, clip 0
			// plays on the first and clip 1 on the second.
			return (_numCurrentClip % 2 != 0) ? audioSource2 : audioSource;
		}
	}

	private void Awake()
	{
		// The first instance registers itself and persists. Any later copy destroys its own
		// GameObject.
		if (UtilSound.instance == null)
		{
			UtilSound.instance = this;
			UnityEngine.Object.DontDestroyOnLoad(UtilSound.instance.gameObject);
			this._soundPlaying = null;
			this.audioSource = base.GetComponent<AudioSource>();
			this.audioSource2 = base.GetComponentInChildren<AudioSource>();
			this.audioSource.spatialBlend = 0f;
			this.audioSource2.spatialBlend = 0f;
			this.reduceVolumeSounds = new List<GameObject>();
			this.originalSoundsVolume = new List<float>();
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Update()
	{
		// Sequence timing only runs while a non-reduce-volume sound is active.
		if (this._soundPlaying != null)
		{
			// Called every frame of a sequence, including the gaps between clips when the current
			// source is silent.
			this.normalizeSoundsVolume();
			if (this._timeNextSound > 0f)
			{
				this._timeNextSound -= Time.deltaTime;
			}
			else
			{
				this._numCurrentClip++;
				// A null entry stops the whole sequence at that point, just as running out of
				// clips does.
				if (this._soundPlaying.clips.Length > this._numCurrentClip && this._soundPlaying.clips[this._numCurrentClip])
				{
					this.currentAudio.clip = this._soundPlaying.clips[this._numCurrentClip];
					// The gap after clip n is soundOffset[n], and the last clip gets no
					// gap. For clips of 2s and 3s with soundOffset {0.5}, clip 1 starts at 2.5s
					// and the sequence ends at 5.5s.
					this._timeNextSound = this.currentAudio.clip.length + ((this._soundPlaying.clips.Length != this._numCurrentClip + 1) ? this._soundPlaying.soundOffset[this._numCurrentClip] : 0f);
					this.currentAudio.Play();
				}
				else
				{
					// This is the same component that Awake stored in audioSource.
					base.GetComponent<AudioSource>().Stop();
					this.audioSource2.Stop();
					this._soundPlaying = null;
				}
			}
		}
	}

	private void normalizeSoundsVolume()
	{
		// Sets each reduce-volume sound back to its stored volume, which undoes the 40% ducking
		// applied in playSound. Entries already destroyed are skipped.
		if (!this.currentAudio.isPlaying && this.normalizeSounds)
		{
			int i = 0;
			while (i < this.reduceVolumeSounds.Count)
			{
				if (this.reduceVolumeSounds[i] != null)
				{
					this.reduceVolumeSounds[i].GetComponent<AudioSource>().volume = this.originalSoundsVolume[i];
				}
				i++;
			}
		}
	}

	/// <summary>
	/// After the wait, it destroys and unlinks the first entry that is this exact object. If
	/// StopSoundID or StopAll removed it earlier, nothing is found and nothing happens.
	/// </summary>
	private IEnumerator AutoDestroySound(GameObject go, float time)
	{
		yield return new WaitForSeconds(time);
		int i = 0;
		while (i < this.reduceVolumeSounds.Count)
		{
			if (this.reduceVolumeSounds[i] != null && this.reduceVolumeSounds[i] == go)
			{
				UnityEngine.Object.Destroy(this.reduceVolumeSounds[i]);
				this.reduceVolumeSounds.RemoveAt(i);
				this.originalSoundsVolume.RemoveAt(i);
				break;
			}
			else
			{
				i++;
			}
		}
		yield break;
	}

	public void Disable()
	{
		// Disable and Enable both stop all sounds and clear the first source's clip before
		// switching the object's active state.
		this.StopAll();
		this.audioSource.clip = null;
		base.gameObject.SetActive(false);
	}

	public void Enable()
	{
		this.StopAll();
		this.audioSource.clip = null;
		base.gameObject.SetActive(true);
	}

	public void StopSound()
	{
		if (this.audioSource2 == null)
		{
			return;
		}
		this.audioSource2.Stop();
	}

	public void StopAll()
	{
		// This does nothing outside play mode or when no singleton exists.
		if (!Application.isPlaying || UtilSound.instance == null)
		{
			return;
		}
        // Walks backwards so that RemoveAt does not shift entries that are still to be visited.
        for (int i = this.reduceVolumeSounds.Count - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(this.reduceVolumeSounds[i]);
            this.reduceVolumeSounds.RemoveAt(i);
            this.originalSoundsVolume.RemoveAt(i);
        }
        // Destroy takes effect at the end of the frame, so childCount stays steady during this
        // loop and every child is reached.
        for (int i = 0; i < base.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(base.transform.GetChild(i).gameObject);
        }
		this.audioSource.Stop();
		this.audioSource2.Stop();
	}

	public void muteAll(bool mute)
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			// Every child needs an AudioSource here, because the reduce-volume children created in
			// playSound each add one.
			base.transform.GetChild(i).gameObject.GetComponent<AudioSource>().mute = mute;
		}
		this.audioSource.mute = mute;
		this.audioSource2.mute = mute;
	}

	public void playInmediateSound(AudioClip clip)
	{
        // Plays at the world origin through Unity's own temporary object, which bypasses both the
        // priority check and the ducking.
        AudioSource.PlayClipAtPoint(clip, new Vector3(0f, 0f, 0f));
	}

	public bool playSound(AudioClip clip, int prioridad, float volume = 1f)
	{
		// Only the int-priority overloads reject a null clip up front. The SoundPriority ones pass
		// it on.
		if (clip == null)
		{
			return false;
		}
		return this.playSound(new UtilSound.GameSound(clip, (SoundPriority)prioridad, volume, string.Empty, false));
	}

	public bool playSound(AudioClip clip, SoundPriority prioridad, float volume = 1f)
	{
		return this.playSound(new UtilSound.GameSound(clip, prioridad, volume, string.Empty, false));
	}

	public bool playSound(AudioClip clip, int prioridad, string id, float volume = 1f)
	{
		if (clip == null)
		{
			return false;
		}
		return this.playSound(new UtilSound.GameSound(clip, (SoundPriority)prioridad, volume, id, false));
	}

	public bool playSound(AudioClip clip, SoundPriority prioridad, string id, float volume = 1f)
	{
		return this.playSound(new UtilSound.GameSound(clip, prioridad, volume, id, false));
	}

	public bool playSound(AudioClip clip, int prioridad, string id, bool loop, float volume = 1f)
	{
		return this.playSound(new UtilSound.GameSound(clip, (SoundPriority)prioridad, volume, id, loop));
	}

	public bool playSound(AudioClip clip, SoundPriority prioridad, string id, bool loop, float volume = 1f)
	{
		return this.playSound(new UtilSound.GameSound(clip, prioridad, volume, id, loop));
	}

	/// <summary>
	/// Effects take the first branch whenever this object is active; other sounds go through the
	/// priority check further down.
	/// </summary>
	public bool playSound(UtilSound.GameSound gameSound)
	{
		// An existing reduce-volume sound whose object name equals the new id is destroyed first,
		// so replaying an id restarts it instead of layering a copy.
		if (gameSound.prioridad == SoundPriority.eReduceVolume)
		{
            for (int i = this.reduceVolumeSounds.Count - 1; i >= 0; i--)
			{
				if (this.reduceVolumeSounds[i] != null)
				{
					if (gameSound.id == this.reduceVolumeSounds[i].name)
					{
						UnityEngine.Object.Destroy(this.reduceVolumeSounds[i].gameObject);
						this.originalSoundsVolume.RemoveAt(i);
						this.reduceVolumeSounds.RemoveAt(i);
					}
				}
			}
		}
		// When the singleton is inactive, a reduce-volume sound falls through to the priority path
		// below.
		if (gameSound.prioridad == SoundPriority.eReduceVolume && UtilSound.instance.gameObject.activeInHierarchy)
		{
			GameObject gameObject = new GameObject();
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			if (!string.IsNullOrEmpty(gameSound.id))
			{
				gameObject.name = gameSound.id;
			}
            else if (gameSound.clips[0] != null)
            {
                gameObject.name = gameSound.clips[0].name;
            }
			gameObject.transform.parent = base.transform;
			this.aSource = gameObject.AddComponent<AudioSource>();
			if (gameSound.loop)
			{
				this.aSource.loop = true;
			}
            else if (UtilSound.instance.gameObject.activeInHierarchy)
            {
                // Lifetime is GameSound.length, the sum of all clip lengths plus gaps. Looping
                // sounds get no timer and live until they are stopped.
                base.StartCoroutine(this.AutoDestroySound(gameObject, gameSound.length));
            }
			this.aSource.clip = gameSound.clips[0];
			this.aSource.volume = gameSound.volume;
            this.aSource.Play();

            this.reduceVolumeSounds.Add(gameObject);
			this.originalSoundsVolume.Add(gameSound.volume);
			if (this._soundPlaying != null)
			{
				// Ducked while a sequence plays: a volume of 1 becomes 0.4, and the full value
				// stays in originalSoundsVolume for normalizeSoundsVolume to restore.
				this.aSource.volume = gameSound.volume * 0.4f;
			}
			return true;
		}
		// A higher enum value wins and equal priority replaces. With priority 3 playing, a request
		// at 2 is refused and one at 3 takes over.
		if (this._soundPlaying != null && (int)this._soundPlaying.prioridad > (int)gameSound.prioridad)
		{
			return false;
		}
		this._soundPlaying = gameSound;
		this._numCurrentClip = 0;
		this.currentAudio.clip = gameSound.clips[this._numCurrentClip];
		if (!this.currentAudio.clip)
		{
			return false;
		}
		// The first gap, soundOffset[0], is added only when another clip follows.
		this._timeNextSound = this.currentAudio.clip.length;
		if (gameSound.clips.Length > 1)
		{
			this._timeNextSound += gameSound.soundOffset[0];
		}

        currentAudio.volume = this._soundPlaying.volume;
		// The clip, volume and sequence state are set even when the component is disabled. Only
		// Play is skipped.
		if (!base.isActiveAndEnabled)
		{
			return false;
		}
		this.currentAudio.Play();
		return true;
	}

	public static float getAudioLength(string voiceCode, string format = ".wav")
	{
		if (voiceCode == null)
		{
			DebugSystem.LogWarning("Voice code is null");
			return 0f;
		}
		AudioClip audioClip = Voices.loadVoice(voiceCode, format);
		return audioClip.length;
	}

    public static float getSoundLength(string soundCode)
    {
        if (soundCode == null)
        {
            DebugSystem.LogWarning("Voice code is null");
            return 0f;
        }
        // Resources.Load path, with no extension, relative to a Resources folder.
        var audioClip = Resources.Load<AudioClip>(soundCode);
        return audioClip.length;
    }

    public static AudioClip PlayVoice(string voiceCode, int priority, string format = ".wav")
    {
        if (voiceCode == null)
        {
            DebugSystem.LogWarning("Voice code is null");
            return null;
        }
		AudioClip audioClip = Voices.loadVoice(voiceCode, format);
        // The clip is returned whether or not playSound accepted it.
        instance.playSound(audioClip, priority, 1f);
		return audioClip;
	}

	public static AudioClip PlayVoiceID(string voiceCode, int priority, string id, string format = ".wav")
	{
		if (voiceCode == null)
		{
			DebugSystem.LogWarning("Voice code is null");
			return null;
		}
		AudioClip audioClip = Voices.loadVoice(voiceCode, format);
		instance.playSound(audioClip, priority, id, 1f);
		return audioClip;
	}

	public static void ChangeVoicePriority(int priority)
	{
		if (instance._soundPlaying == null)
			return;

		// Later requests are compared against this new priority, which can let a waiting sound
		// replace the current one or stop it from doing so.
		instance._soundPlaying.prioridad = (SoundPriority)priority;
	}

	public static AudioClip PlaySound(string soundCode, string format = ".aif", float volume = 1f)
	{
		if (soundCode == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		// For example, "click" with the default format gives
		// "Assets/Audio/Sounds/Resources/click.aif" inside the sounds bundle.
		string assetName = "Assets/Audio/Sounds/Resources/" + soundCode + format;
		AudioClip audioClip = ResourcesMgr.instance.LoadFromBundle<AudioClip>(assetName, Belsadex.Bravetor.Model.Bundle.Type.sounds);
        // Always eReduceVolume, so these effects play beside any sequence instead of competing
        // with it.
        instance.playSound(audioClip, SoundPriority.eReduceVolume, volume);
		return audioClip;
	}

    public static AudioClip PlayGlobalSound(string soundCode, int priority, float volume = 1f)
	{
		if (soundCode == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		AudioClip audioClip = Resources.Load<AudioClip>(soundCode);
		instance.playSound(audioClip, (SoundPriority)priority, volume);
		return audioClip;
	}

	public static AudioClip PlayGlobalSound(string soundCode, SoundPriority priority, float volume = 1f)
	{
		if (soundCode == null || instance == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		AudioClip audioClip = Resources.Load<AudioClip>(soundCode);
		instance.playSound(audioClip, priority, volume);
		return audioClip;
	}

	public static AudioClip PlayGlobalSound(string soundCode, SoundPriority priority, string id, float volume = 1f)
	{
		if (soundCode == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		AudioClip audioClip = Resources.Load<AudioClip>(soundCode);
		instance.playSound(audioClip, priority, id, volume);
		return audioClip;
	}

	public static AudioClip PlayGlobalSoundLoop(string soundCode, int priority, string id, float volume = 1f)
	{
		if (soundCode == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		AudioClip audioClip = Resources.Load<AudioClip>(soundCode);
		instance.playSound(audioClip, (SoundPriority)priority, id, true, volume);
		return audioClip;
	}

	public static AudioClip PlayGlobalSoundLoop(string soundCode, SoundPriority priority, string id, float volume = 1f)
	{
		if (soundCode == null || instance == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		AudioClip audioClip = Resources.Load<AudioClip>(soundCode);
		instance.playSound(audioClip, priority, id, true, volume);
		return audioClip;
	}

	public static AudioClip PlayGlobalSoundLoop(AudioClip clip, SoundPriority priority, string id, float volume = 1f)
	{
		if (clip == null || instance == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		instance.playSound(clip, priority, id, true, volume);
		return clip;
	}

	public static AudioClip PlaySoundID(string soundCode, string id, string format = ".aif", float volume = 1f)
	{
		if (soundCode == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		// Stopping the id first keeps at most one sound per id.
		UtilSound.StopSoundID(id);
		string assetName = "Assets/Audio/Sounds/Resources/" + soundCode + format;
		AudioClip audioClip = ResourcesMgr.instance.LoadFromBundle<AudioClip>(assetName, Belsadex.Bravetor.Model.Bundle.Type.sounds);
		instance.playSound(audioClip, SoundPriority.eReduceVolume, id, volume);
		return audioClip;
	}

	public static AudioClip PlaySoundIDLoop(string soundCode, string id, string format = ".aif", float volume = 1f)
	{
		if (soundCode == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return null;
		}
		UtilSound.StopSoundID(id);
		string assetName = "Assets/Audio/Sounds/Resources/" + soundCode + format;
		AudioClip audioClip = ResourcesMgr.instance.LoadFromBundle<AudioClip>(assetName, Belsadex.Bravetor.Model.Bundle.Type.sounds);
		instance.playSound(audioClip, SoundPriority.eReduceVolume, id, true, volume);
		return audioClip;
	}

	public static void StopSoundID(string name)
	{
		// Walks backwards, and also purges entries whose objects were already destroyed.
		for (int i = instance.reduceVolumeSounds.Count - 1; i >= 0; i--)
		{
			if (instance.reduceVolumeSounds[i] == null)
			{
				instance.reduceVolumeSounds.RemoveAt(i);
				instance.originalSoundsVolume.RemoveAt(i);
			}
			else if (instance.reduceVolumeSounds[i].name == name)
			{
				UnityEngine.Object.Destroy(instance.reduceVolumeSounds[i]);
				instance.reduceVolumeSounds.RemoveAt(i);
				instance.originalSoundsVolume.RemoveAt(i);
			}
		}
	}

	public static float PlayVoiceLength(string voiceCode, int priority, string format = ".wav")
	{
		if (voiceCode == null)
		{
			DebugSystem.LogWarning("Voice Code is null");
			return 0f;
		}
		AudioClip audioClip = Voices.loadVoice(voiceCode, format);
		instance.playSound(audioClip, priority, 1f);
		return audioClip.length;
	}

	public static float PlaySoundLength(string soundCode, string format = ".aif")
	{
		if (soundCode == null)
		{
			DebugSystem.LogWarning("Sound Code is null");
			return 0f;
		}
		string assetName = "Assets/Audio/Sounds/Resources/" + soundCode + format;
		AudioClip audioClip = ResourcesMgr.instance.LoadFromBundle<AudioClip>(assetName, Belsadex.Bravetor.Model.Bundle.Type.sounds);
		instance.playSound(audioClip, SoundPriority.eReduceVolume, 1f);
		return audioClip.length;
	}

	public static bool IsSoundIDPlaying(string id)
	{
		for (int i = 0; i < instance.reduceVolumeSounds.Count; i++)
		{
			// Matches by GameObject name, which is the id when one was given and otherwise the
			// first clip's name.
			if (instance.reduceVolumeSounds[i].name == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A sequence of clips with soundOffset[n] seconds of gap after clip n. soundOffset needs at
	/// least clips.Length - 1 entries, because Update indexes it for every clip but the last.
	/// </summary>
	public class GameSound
	{
		public SoundPriority prioridad;

		public AudioClip[] clips;

		public float[] soundOffset;

		public float volume;

		public string id;

		public bool loop;

		public float length
		{
			get
			{
				// Clips of 2s and 3s with offset {0.5} give 5.5s. Null clips count as zero.
				float totalLength = 0f;
				for (int i = 0; i < this.clips.Length; i++)
				{
					totalLength += ((!(this.clips[i] == null)) ? this.clips[i].length : 0f);
				}
				for (int j = 0; j < this.soundOffset.Length; j++)
				{
					totalLength += this.soundOffset[j];
				}
				return totalLength;
			}
		}

		public GameSound(AudioClip clip, SoundPriority prioridad, float volume = 1f, string id = "", bool loop = false)
		{
			this.clips = new AudioClip[]
			{
				clip
			};
			this.prioridad = prioridad;
			// A single clip gets an empty gap array.
			this.soundOffset = new float[this.clips.Length - 1];
			this.volume = volume;
			this.id = id;
			this.loop = loop;
		}

		public GameSound(AudioClip[] clips, SoundPriority prioridad, float volume = 1f)
		{
			this.clips = clips;
			this.prioridad = prioridad;
			this.soundOffset = new float[clips.Length - 1];
			this.volume = volume;
		}

		public GameSound(AudioClip[] clips, SoundPriority prioridad, float[] soundOffset, float volume = 1f)
		{
			this.clips = clips;
			this.prioridad = prioridad;
			this.soundOffset = soundOffset;
			this.volume = volume;
		}
	}
}
