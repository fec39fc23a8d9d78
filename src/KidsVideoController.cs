using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Video player of the kids' home over the video plug-in's MediaPlayerCtrl. It plays preview clips
/// (looped, no controls) and real videos (controls, end event) inline in the preview frame, and it
/// grows to full screen and back. It counts the time played, and the part played in small screen.
/// </summary>
public class KidsVideoController : MonoBehaviour
{
    private const float SEEK_PLAY_DELAY = 0.1f;

    public MediaPlayerCtrl mediaPlayer;
    /// <summary>
    /// Root of everything drawn by the player; Show and Hide toggle it.
    /// </summary>
    public GameObject display;
    /// <summary>
    /// The video frame, moved and resized between the two frames below.
    /// </summary>
    public RectTransform videoRect;
    public RectTransform smallScreenFrame;
    public RectTransform fullScreenFrame;

    [Header("Controls")]
    public GameObject controls;
    public Slider videoSeekSlider;
    public Image playButtonImage;
    public Sprite playSprite;
    public Sprite pauseSprite;

    /// <summary>
    /// Raised when a real video (not a preview clip) reaches its end.
    /// </summary>
    public event Action OnEnd;

    private bool m_visible = false;
    private bool m_fullScreen = false;
    private bool m_allowInput = false;
    private bool m_isPreview = false;
    private bool m_pausedByUser = false;
    private float m_accumulatedPlayTime = 0f;
    private float m_accumSmallscreenPlayTime = 0f;

    private void Awake()
    {
        if (mediaPlayer == null)
            mediaPlayer = GetComponentInChildren<MediaPlayerCtrl>();
        mediaPlayer.OnEnd += OnMediaEnd;
    }

    private void OnDestroy()
    {
        if (mediaPlayer != null)
            mediaPlayer.OnEnd -= OnMediaEnd;
    }

    private void Update()
    {
        if (IsPlaying())
        {
            m_accumulatedPlayTime += Time.deltaTime;
            if (!m_fullScreen)
                m_accumSmallscreenPlayTime += Time.deltaTime;

            // Only synced while playing: a seek starts with Pause, so the slider stays where the
            // finger put it.
            if (videoSeekSlider != null)
                videoSeekSlider.value = mediaPlayer.GetSeekBarValue();
        }
    }

    #region Playback

    /// <summary>
    /// A preview clip loops and takes no input; a real video has controls and raises OnEnd. The
    /// play times start again from zero.
    /// </summary>
    public void ChangeVideo(string url, bool isPreview)
    {
        m_isPreview = isPreview;
        m_pausedByUser = false;
        m_accumulatedPlayTime = 0f;
        m_accumSmallscreenPlayTime = 0f;

        if (videoSeekSlider != null)
            videoSeekSlider.value = 0f;

        mediaPlayer.m_bLoop = isPreview;
        mediaPlayer.m_bAutoPlay = true;
        mediaPlayer.Load(url);

        SetAllowInput(!isPreview);
        RefreshPlayButton(true);
    }

    /// <summary>
    /// With onlyIfPaused (a popup closing), only a video paused from code starts again: a stopped
    /// or ended one, or one the child paused with the button, stays as it is.
    /// </summary>
    public void Play(bool onlyIfPaused = false)
    {
        if (onlyIfPaused && (m_pausedByUser || mediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED))
            return;

        m_pausedByUser = false;
        mediaPlayer.Play();
        RefreshPlayButton(true);
    }

    public void Pause()
    {
        mediaPlayer.Pause();
        RefreshPlayButton(false);
    }

    public void Stop()
    {
        m_pausedByUser = false;
        mediaPlayer.Stop();
        RefreshPlayButton(false);
    }

    /// <summary>
    /// The play/pause button. It is ignored while input is not allowed (preview clips).
    /// </summary>
    public void TogglePlayMode()
    {
        if (!m_allowInput)
            return;

        if (IsPlaying())
        {
            Pause();
            m_pausedByUser = true;
        }
        else
        {
            Play();
        }
    }

    /// <summary>
    /// Seeks to the slider's value; with play, playback resumes after a short wait so the seek
    /// applies first.
    /// </summary>
    public void PlayVideoAtSeek(bool play)
    {
        mediaPlayer.SetSeekBarValue(videoSeekSlider.value);

        if (play)
        {
            StartCoroutine(PlayAfterSeek());
        }
    }

    private IEnumerator PlayAfterSeek()
    {
        yield return new WaitForSeconds(SEEK_PLAY_DELAY);
        Play();
    }

    public bool IsPlaying()
    {
        return mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
    }

    #endregion

    #region Screen

    public void Show()
    {
        m_visible = true;
        if (display != null)
            display.SetActive(true);
    }

    public void Hide()
    {
        m_visible = false;
        Pause();
        if (display != null)
            display.SetActive(false);
    }

    public bool IsVisible()
    {
        return m_visible;
    }

    public bool IsFullScreen()
    {
        return m_fullScreen;
    }

    public void ToggleScreenMode()
    {
        if (m_fullScreen)
            ExitFullScreen();
        else
            EnterFullScreen(0.25f);
    }

    /// <summary>
    /// Full screen always takes input, so the controls can be used even for a preview.
    /// </summary>
    public void EnterFullScreen(float duration)
    {
        m_fullScreen = true;
        MoveToFrame(fullScreenFrame, duration);
        SetAllowInput(true);
    }

    public void ExitFullScreen(float duration = 0.25f)
    {
        m_fullScreen = false;
        MoveToFrame(smallScreenFrame, duration);
        SetAllowInput(!m_isPreview);
    }

    private void MoveToFrame(RectTransform frame, float duration)
    {
        if (videoRect == null || frame == null)
            return;

        videoRect.DOKill();
        if (duration <= 0f)
        {
            videoRect.anchoredPosition = frame.anchoredPosition;
            videoRect.sizeDelta = frame.sizeDelta;
        }
        else
        {
            videoRect.DOAnchorPos(frame.anchoredPosition, duration);
            videoRect.DOSizeDelta(frame.sizeDelta, duration);
        }
    }

    public void SetAllowInput(bool allow)
    {
        m_allowInput = allow;
        if (controls != null)
            controls.SetActive(allow);
        if (videoSeekSlider != null)
            videoSeekSlider.interactable = allow;
    }

    #endregion

    #region Times

    /// <summary>
    /// Seconds played since the last ChangeVideo, in both screen modes.
    /// </summary>
    public float GetAccumulatedPlayTime()
    {
        return m_accumulatedPlayTime;
    }

    public float GetAccumSmallscreenPlayTime()
    {
        return m_accumSmallscreenPlayTime;
    }

    /// <summary>
    /// Length of the loaded video in seconds; 0 until it is ready.
    /// </summary>
    public float GetTotalTime()
    {
        return mediaPlayer.GetDuration() / 1000f;
    }

    #endregion

    private void RefreshPlayButton(bool playing)
    {
        if (playButtonImage != null)
            playButtonImage.sprite = playing ? pauseSprite : playSprite;
    }

    private void OnMediaEnd()
    {
        RefreshPlayButton(false);
        if (!m_isPreview && OnEnd != null)
            OnEnd();
    }
}
