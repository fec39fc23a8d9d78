// Stand-in for the video plug-in's MediaPlayerCtrl: a video plays as a timer of simulated time (placeholder length StandIn_DurationMs).
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }
	public enum MEDIAPLAYER_ERROR { MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK = 200, MEDIA_ERROR_IO = -1004, MEDIA_ERROR_MALFORMED = -1007, MEDIA_ERROR_TIMED_OUT = -110, MEDIA_ERROR_UNSUPPORTED = -1010, MEDIA_ERROR_SERVER_DIED = 100, MEDIA_ERROR_UNKNOWN = 1 }
	public enum MEDIA_SCALE { SCALE_X_TO_Y, SCALE_X_TO_Z, SCALE_Y_TO_X, SCALE_Y_TO_Z, SCALE_Z_TO_X, SCALE_Z_TO_Y, SCALE_X_TO_Y_2 }

	public delegate void VideoEnd();
	public delegate void VideoReady();
	public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);
	public delegate void VideoFirstFrameReady();
	public delegate void VideoResize();

	public VideoEnd OnEnd;
	public VideoReady OnReady;
	/// <summary>
	/// Never invoked in this stub: every Load becomes READY on the next frame, whatever the file is
	/// or whether it exists.
	/// </summary>
	public VideoError OnVideoError;
	public VideoFirstFrameReady OnVideoFirstFrameReady;
	public VideoResize OnResize;

	// Stand-in only: the length every video has, in milliseconds.
	public static int StandIn_DurationMs = 10000;

	public string m_strFileName;
	public GameObject[] m_TargetMaterial;
	public bool m_bFullScreen;
	public bool m_bSupportRockchip = true;
	public bool m_bPC_FastMode;
	public bool m_bAutoPlay = true;
	public bool m_bLoop;
	public MEDIA_SCALE m_ScaleValue;
	public GameObject[] m_objResize;

	MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
	float positionMs;
	float volume = 1f;
	float speed = 1f;
	bool loading, firstFrame;

	void Start()
	{
		if (!string.IsNullOrEmpty(m_strFileName) && state == MEDIAPLAYER_STATE.NOT_READY && !loading) Load(m_strFileName);
	}

	void Update()
	{
		if (loading)
		{
			loading = false;
			state = MEDIAPLAYER_STATE.READY;
			if (OnReady != null) OnReady();
			if (m_bAutoPlay && state == MEDIAPLAYER_STATE.READY) Play();
			return;
		}
		if (state != MEDIAPLAYER_STATE.PLAYING) return;
		if (!firstFrame) { firstFrame = true; if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady(); }
		positionMs += Time.deltaTime * 1000f * speed;
		if (positionMs < StandIn_DurationMs) return;
		if (m_bLoop) { positionMs %= StandIn_DurationMs; return; }
		positionMs = StandIn_DurationMs;
		state = MEDIAPLAYER_STATE.END;
		if (OnEnd != null) OnEnd();
	}

	// Becomes READY (OnReady) on the next frame, then plays if m_bAutoPlay.
	public void Load(string strFileName)
	{
		m_strFileName = strFileName;
		state = MEDIAPLAYER_STATE.NOT_READY;
		positionMs = 0f;
		firstFrame = false;
		loading = true;
	}

	public void UnLoad()
	{
		loading = false;
		state = MEDIAPLAYER_STATE.NOT_READY;
		positionMs = 0f;
	}

	public void Play()
	{
		if (state == MEDIAPLAYER_STATE.NOT_READY || state == MEDIAPLAYER_STATE.ERROR) { m_bAutoPlay = true; return; }
		if (state == MEDIAPLAYER_STATE.END || state == MEDIAPLAYER_STATE.STOPPED) { positionMs = 0f; firstFrame = false; }
		state = MEDIAPLAYER_STATE.PLAYING;
	}

	public void Pause() { if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED; }

	public void Stop()
	{
		if (state == MEDIAPLAYER_STATE.NOT_READY) return;
		state = MEDIAPLAYER_STATE.STOPPED;
		positionMs = 0f;
	}

	public MEDIAPLAYER_STATE GetCurrentState() { return state; }
	public int GetDuration() { return state == MEDIAPLAYER_STATE.NOT_READY ? 0 : StandIn_DurationMs; }
	public int GetSeekPosition() { return (int)positionMs; }
	public void SeekTo(int iSeek) { positionMs = System.Math.Max(0, System.Math.Min(iSeek, StandIn_DurationMs)); }
	public float GetSeekBarValue() { return StandIn_DurationMs > 0 ? positionMs / StandIn_DurationMs : 0f; }
	public void SetSeekBarValue(float fValue) { SeekTo((int)(System.Math.Max(0f, System.Math.Min(fValue, 1f)) * StandIn_DurationMs)); }
	/// <summary>
	/// Always 100 here because loading completes at once. The plug-in instead reports how far the
	/// file has buffered.
	/// </summary>
	public int GetCurrentSeekPercent() { return 100; }
	public void SetVolume(float fVolume) { volume = fVolume; }
	public float GetVolume() { return volume; }
	public void SetSpeed(float fSpeed) { speed = fSpeed; }
	/// <summary>
	/// Fixed at 1280 by 720 once loaded, whatever the file. The plug-in returns the video's own
	/// width and height.
	/// </summary>
	public int GetVideoWidth() { return state == MEDIAPLAYER_STATE.NOT_READY ? 0 : 1280; }
	public int GetVideoHeight() { return state == MEDIAPLAYER_STATE.NOT_READY ? 0 : 720; }
}
