/*
 * Plays sounds tied to animation frames. After Init subscribes to the clip's frame changes, each
 * new frame is matched against animationAudios by frame number and sequence name. The first match
 * is played through AudioEngine with its clip, volume and loop flag, loaded from the bundle given
 * to SetBundle, so SetBundle must be called before any matching frame is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;

public class LetterAudio : MonoBehaviour
{
	public FTRuntime.SwfClip Animation;

	public List<LetterAudio.AnimationAudio> animationAudios = new List<LetterAudio.AnimationAudio>();

	private AssetBundle _bundle;

	public void Init()
	{
		this.Animation.OnChangeCurrentFrameEvent += new Action<FTRuntime.SwfClip>(this.OnChangeFrameEvent);
	}

	public void SetBundle(AssetBundle b)
	{
		this._bundle = b;
	}

	private void OnChangeFrameEvent(FTRuntime.SwfClip clip)
	{
		for (int i = 0; i < this.animationAudios.Count; i++)
		{
			LetterAudio.AnimationAudio animationAudio = this.animationAudios[i];
			// The enum name is compared as text with the clip's sequence, so entries only fire for
			// sequences named exactly SHOWS, IDLE or TOUCH. The break means at most one sound
			// plays per frame.
			if (clip.currentFrame == animationAudio.frame && clip.sequence == animationAudio.Sequence.ToString())
			{
                AudioEngine.Sound(animationAudio.clip.name, string.Empty, string.Empty)
                .SetClip(animationAudio.clip).SetVolume(animationAudio.volume).Loop(animationAudio.loop)
                .SetFromBundle(true).SetBundle(this._bundle)
                .Play(!animationAudio.loop);

                break;
			}
		}
	}

	[Serializable]
	public class AnimationAudio
	{
		public int frame;

		public AudioClip clip;

		public LetterAudio.AudioSequence Sequence;

		public bool loop;

		/// <summary>
		/// Passed straight to SetVolume, so the scale it uses is whatever AudioEngine expects.
		/// </summary>
		public float volume = 100f;
	}

	public enum AudioSequence
	{
		SHOWS,
		IDLE,
		TOUCH
	}
}
