// Stand-in for Flash Tools' runtime (FTRuntime.SwfClip, SwfClipController): clips step through placeholder sequences in simulated time.
using System;
using UnityEngine;

namespace FTRuntime
{
	public class SwfClip : MonoBehaviour
	{
		// Stand-in only: the frame count and rate every sequence has (default: one second).
		public static int StandIn_FrameCount = 24;
		public static float StandIn_FrameRate = 24f;

		public event Action<SwfClip> OnChangeClipEvent;
		public event Action<SwfClip> OnChangeSequenceEvent;
		public event Action<SwfClip> OnChangeCurrentFrameEvent;

		public Color tint = new Color(1f, 1f, 1f, 1f);
		public string sortingLayer;
		public int sortingOrder;

		string _sequence = string.Empty;
		int _currentFrame;

		public string sequence
		{
			get { return _sequence; }
			set
			{
				_sequence = value ?? string.Empty;
				if (OnChangeSequenceEvent != null) OnChangeSequenceEvent(this);
				currentFrame = 0;
			}
		}

		public int currentFrame
		{
			get { return _currentFrame; }
			set
			{
				_currentFrame = Math.Max(0, Math.Min(value, frameCount - 1));
				if (OnChangeCurrentFrameEvent != null) OnChangeCurrentFrameEvent(this);
			}
		}

		public int frameCount { get { return StandIn_FrameCount; } }
		public float frameRate { get { return StandIn_FrameRate; } }
		public bool isLastFrame { get { return _currentFrame >= frameCount - 1; } }

		public void ToBeginFrame() { currentFrame = 0; }
		public void ToEndFrame() { currentFrame = frameCount - 1; }
		public bool ToNextFrame() { if (isLastFrame) return false; currentFrame = _currentFrame + 1; return true; }
		public bool ToPrevFrame() { if (_currentFrame <= 0) return false; currentFrame = _currentFrame - 1; return true; }
	}

	public class SwfClipController : MonoBehaviour
	{
		public enum LoopModes { Once, Loop }
		public enum PlayModes { Forward, Backward }

		public event Action<SwfClipController> OnStopPlayingEvent;
		public event Action<SwfClipController> OnPlayStoppedEvent;
		public event Action<SwfClipController> OnRewindPlayingEvent;

		public bool autoPlay = true;
		public float rateScale = 1f;
		public LoopModes loopMode = LoopModes.Once;
		public PlayModes playMode = PlayModes.Forward;

		SwfClip _clip;
		float frameTimer;

		public SwfClip clip
		{
			get
			{
				if (_clip == null) _clip = GetComponent<SwfClip>();
				if (_clip == null) _clip = gameObject.AddComponent<SwfClip>();
				return _clip;
			}
		}

		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }

		void Start() { if (autoPlay && !isPlaying) Play(false); }

		void Update()
		{
			if (!isPlaying) return;
			SwfClip c = clip;
			if (!c.enabled) return;
			frameTimer += Time.deltaTime * rateScale * c.frameRate;
			while (frameTimer >= 1f && isPlaying)
			{
				frameTimer -= 1f;
				bool moved = playMode == PlayModes.Forward ? c.ToNextFrame() : c.ToPrevFrame();
				if (moved) continue;
				if (loopMode == LoopModes.Loop)
				{
					if (playMode == PlayModes.Forward) c.ToBeginFrame(); else c.ToEndFrame();
					if (OnRewindPlayingEvent != null) OnRewindPlayingEvent(this);
				}
				else Stop(false);
			}
		}

		public void Play(string sequence)
		{
			clip.sequence = sequence;
			Play(true);
		}

		public void Play(bool rewind)
		{
			if (rewind) Rewind();
			frameTimer = 0f;
			isPlaying = true;
		}

		public void Pause() { isPlaying = false; }
		public void Resume() { isPlaying = true; }

		public void Stop(bool rewind)
		{
			bool was = isPlaying;
			isPlaying = false;
			if (rewind) Rewind();
			if (was)
			{
				if (OnStopPlayingEvent != null) OnStopPlayingEvent(this);
				if (OnPlayStoppedEvent != null) OnPlayStoppedEvent(this);
			}
		}

		public void Rewind()
		{
			if (playMode == PlayModes.Forward) clip.ToBeginFrame(); else clip.ToEndFrame();
		}
	}
}
