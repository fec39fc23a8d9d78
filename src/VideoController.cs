using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives one video player (MediaPlayerCtrl) and its UI modules (controls, auto-hide, subtitles).
/// Used by the splash, the LK Live teaser and the "VideoRaw" scene; in that scene it plays the
/// playlist's current video activity and leaves it when the video ends or on back.
/// </summary>
public class VideoController : MonoBehaviour
{
	public const string VIDEO_RAW_SCENE = "VideoRaw";

	/// <summary>
	/// NotReady until the set video is prepared; Loaded once it can play (and after Stop).
	/// </summary>
	public enum State
	{
		NotReady,
		Loaded,
		Playing,
		Paused
	}

	#region Events
	public event Action OnVideoPrepared;
	public event Action OnVideoPlay;
	public event Action OnVideoPause;
	/// <summary>Playback stalls: playing, but the time did not move this frame.</summary>
	public event Action OnVideoPlayLoading;
	/// <summary>Playback moves again after a stall.</summary>
	public event Action OnVideoPlayLoaded;
	/// <summary>The whole second of the playback time changed.</summary>
	public event Action OnVideoTimeChanged;
	public event Action OnVideoEnded;
	/// <summary>A video was set; false when its URL is empty.</summary>
	public event Action<bool> OnVideoChanged;
	#endregion

	#region Inspector
	public MediaPlayerCtrl mediaPlayer;
	/// <summary>UI modules; when empty, those under this object (else those of its scene) are used.</summary>
	public List<VideoModule> modules = new List<VideoModule>();
	/// <summary>Plays as soon as the video is prepared.</summary>
	public bool autoplay = true;
	#endregion

	#region State
	[NonSerialized] public State state = State.NotReady;
	/// <summary>Length of the video, in seconds.</summary>
	[NonSerialized] public float videoDuration;
	/// <summary>Playback time in whole seconds.</summary>
	[NonSerialized] public int currentTime;
	/// <summary>Playback time in milliseconds, last frame and this frame.</summary>
	[NonSerialized] public int previousFullTime;
	[NonSerialized] public int currentFullTime;

	private bool m_initialized;
	private bool m_stalled;
	private string m_url;
	private float m_playTime;
	private ActivityVideoRaw m_activity;
	private bool m_exited;
	#endregion

	#region Unity
	private void Start()
	{
		Init();
		if (gameObject.scene.name == VIDEO_RAW_SCENE && string.IsNullOrEmpty(m_url))
			PlayCurrentActivity();
	}

	private void Update()
	{
		if (mediaPlayer == null || state == State.NotReady)
			return;

		previousFullTime = currentFullTime;
		currentFullTime = mediaPlayer.GetSeekPosition();
		if (videoDuration <= 0f)
			videoDuration = mediaPlayer.GetDuration() / 1000f;

		int seconds = currentFullTime / 1000;
		if (seconds != currentTime)
		{
			currentTime = seconds;
			if (OnVideoTimeChanged != null)
				OnVideoTimeChanged();
		}

		if (state == State.Playing)
		{
			m_playTime += Time.deltaTime;
			bool stalled = currentFullTime == previousFullTime;
			if (stalled != m_stalled)
			{
				m_stalled = stalled;
				if (stalled && OnVideoPlayLoading != null)
					OnVideoPlayLoading();
				else if (!stalled && OnVideoPlayLoaded != null)
					OnVideoPlayLoaded();
			}
		}
	}

	private void OnDestroy()
	{
		if (mediaPlayer != null)
		{
			mediaPlayer.OnReady -= OnPlayerReady;
			mediaPlayer.OnEnd -= OnPlayerEnd;
		}
		if (m_activity != null)
			AppController.RemoveBack(Exit);
	}
	#endregion

	#region Public
	/// <summary>
	/// Loads a video. It plays once prepared if autoplay is set (or Play was called meanwhile).
	/// </summary>
	public void SetVideo(string url)
	{
		Init();
		m_url = url;
		state = State.NotReady;
		videoDuration = 0f;
		currentTime = 0;
		previousFullTime = currentFullTime = 0;
		m_stalled = false;
		m_playTime = 0f;
		ResetModules();

		bool success = !string.IsNullOrEmpty(url);
		if (success)
		{
			mediaPlayer.m_bAutoPlay = false;
			mediaPlayer.Load(url);
		}
		else
			mediaPlayer.UnLoad();

		if (OnVideoChanged != null)
			OnVideoChanged(success);
	}

	public void Play()
	{
		Init();
		if (state == State.NotReady)
		{
			// Starts when prepared.
			autoplay = true;
			return;
		}
		if (state == State.Playing)
			return;
		mediaPlayer.Play();
		state = State.Playing;
		m_stalled = false;
		if (OnVideoPlay != null)
			OnVideoPlay();
	}

	public void Pause()
	{
		Init();
		if (state == State.NotReady)
		{
			autoplay = false;
			return;
		}
		if (state != State.Playing)
			return;
		mediaPlayer.Pause();
		state = State.Paused;
		if (OnVideoPause != null)
			OnVideoPause();
	}

	public void Stop()
	{
		Init();
		if (state == State.NotReady)
		{
			autoplay = false;
			return;
		}
		mediaPlayer.Stop();
		state = State.Loaded;
		currentTime = 0;
		previousFullTime = currentFullTime = 0;
	}

	public void TogglePlayMode()
	{
		if (state == State.Playing)
			Pause();
		else
			Play();
	}

	/// <summary>
	/// Seconds the current video has been playing.
	/// </summary>
	public float GetPlayTime()
	{
		return m_playTime;
	}
	#endregion

	#region Setup
	private void Init()
	{
		if (m_initialized)
			return;
		m_initialized = true;

		if (mediaPlayer == null)
			mediaPlayer = GetComponent<MediaPlayerCtrl>();
		if (mediaPlayer == null)
			mediaPlayer = gameObject.AddComponent<MediaPlayerCtrl>();
		mediaPlayer.m_bAutoPlay = false;
		mediaPlayer.OnReady += OnPlayerReady;
		mediaPlayer.OnEnd += OnPlayerEnd;

		if (modules == null || modules.Count == 0)
			modules = FindModules();
		for (int i = 0; i < modules.Count; i++)
		{
			if (modules[i] == null)
				continue;
			modules[i].controller = this;
			modules[i].Setup();
			modules[i].ResetUI();
		}
	}

	private List<VideoModule> FindModules()
	{
		List<VideoModule> found = new List<VideoModule>(GetComponentsInChildren<VideoModule>(true));
		if (found.Count > 0)
			return found;
		// Modules placed elsewhere in the same scene that no other controller has taken.
		VideoModule[] all = FindObjectsOfType<VideoModule>();
		for (int i = 0; i < all.Length; i++)
		{
			if ((all[i].controller == null || all[i].controller == this) && all[i].gameObject.scene == gameObject.scene)
				found.Add(all[i]);
		}
		return found;
	}

	private void ResetModules()
	{
		for (int i = 0; i < modules.Count; i++)
		{
			if (modules[i] != null)
				modules[i].ResetUI();
		}
	}
	#endregion

	#region Player callbacks
	private void OnPlayerReady()
	{
		state = State.Loaded;
		videoDuration = mediaPlayer.GetDuration() / 1000f;

		if (m_activity != null && ActivityRuntimeData.instance != null)
		{
			ActivityRuntimeData.instance.StopLoadTime();
			ActivityRuntimeData.instance.StartActivityTime();
			WaitScreen.Hide();
		}

		if (OnVideoPrepared != null)
			OnVideoPrepared();

		if (autoplay)
			Play();
	}

	private void OnPlayerEnd()
	{
		state = State.Loaded;
		if (OnVideoEnded != null)
			OnVideoEnded();

		if (m_activity != null)
		{
			if (ActivityRuntimeData.instance != null)
				ActivityRuntimeData.instance.completed = true;
			Exit();
		}
	}
	#endregion

	#region Activity ("VideoRaw" scene)
	/// <summary>
	/// Plays the playlist's current video (local copy if downloaded, else streamed). The back
	/// button and the playlist's skip/stop leave through Exit.
	/// </summary>
	private void PlayCurrentActivity()
	{
		m_activity = ActivityPlaylistMgr.GetInstance().CurrentActivity as ActivityVideoRaw;
		if (m_activity == null)
			return;

		if (ActivityRuntimeData.instance == null)
			ActivityRuntimeData.Create();
		ActivityRuntimeData.instance.StartLoadTime();

		AppController.AddBack(Exit);
		autoplay = true;
		SetVideo(m_activity.GetURL());
	}

	private void Exit()
	{
		if (m_exited)
			return;
		m_exited = true;
		AppController.RemoveBack(Exit);

		ActivityPlaylistMgr.GetInstance().LastVideoDuration = m_playTime;
		ActivityPlaylistMgr.GetInstance().LastVideoTotalDuration = videoDuration;

		if (mediaPlayer != null)
			mediaPlayer.Stop();
		state = State.NotReady;

		AppController.GetInstance().ExitGame(true);
	}
	#endregion
}
