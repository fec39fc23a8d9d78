/*
 * Drives the play button, seek slider, remaining-time label and loading spinner from controller
 * events and a per-frame sync. Each LateUpdate copies the player's seek value into the slider once
 * the video is loaded and rewrites the remaining time. Seeking pauses on touch; on release it sets
 * the player's seek bar value and resumes play after a short wait. The spinner is switched by
 * delayed coroutines started from the play loading and loaded events, each canceling the other.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoControls : VideoModule
{
    #region VARIABLES

    public Image controlImage;
    public Slider seekSlider;
    public Text remainingTimeLabel;
    public GameObject spinner;
    public Sprite playSprite;
    public Sprite pauseSprite;

    #endregion

    #region UNITY METHODS

    private void LateUpdate ()
    {
        SyncVideoSeek();
        SetRemainingTime();
    }

    #endregion

    #region OVERRIDES

    public override void Setup ()
    {
        controller.OnVideoPlay += OnVideoPlay;
        controller.OnVideoPause += OnVideoPaused;
        controller.OnVideoChanged += OnVideoChanged;

        controller.OnVideoPlayLoading += OnVideoPlayLoading;
        controller.OnVideoPlayLoaded += OnVideoPlayLoaded;
        controller.OnVideoPrepared += OnVideoPrepared;
    }

    public override void ResetUI ()
    {
        remainingTimeLabel.text = "N/A";
        seekSlider.value = 0f;
    }
    #endregion

    #region PUBLIC METHODS

    public void PlayVideoAtSeek ()
    {
        SetSpinner(true);
        controller.mediaPlayer.SetSeekBarValue(seekSlider.value);

        StartCoroutine(PlayWaitForFrame());
    }

    private IEnumerator PlayWaitForFrame ()
    {
        // Play starts 0.1 s after the seek value is set.
        yield return new WaitForSeconds(0.1f);
        controller.Play();
    }

    #endregion

    #region MODULE

    private void ShowControls()
    {
        controlImage.gameObject.SetActive(true);
        remainingTimeLabel.gameObject.SetActive(true);
        seekSlider.gameObject.SetActive(true);
    }

    private void HideControls()
    {
        controlImage.gameObject.SetActive(false);
        remainingTimeLabel.gameObject.SetActive(false);
        seekSlider.gameObject.SetActive(false);
    }

    private void SyncVideoSeek()
    {
        // Relies on State values being ordered, with Loaded and every later state allowing the
        // sync.
        if (controller.state >= VideoController.State.Loaded)
        {
            seekSlider.value = controller.mediaPlayer.GetSeekBarValue();
        }
    }

    private void SetRemainingTime ()
    {
        float remainingVideoTime = controller.videoDuration - controller.currentTime;
        TimeSpan time = TimeSpan.FromSeconds(remainingVideoTime);

        // With 125.4 s left, the label shows 2:05. Only the minutes and seconds parts are used, so
        // hours are not shown.
        string formatedTime = string.Format("{0:0}:{1:D2}", time.Minutes, time.Seconds);
        remainingTimeLabel.text = formatedTime;
    }

    #endregion

    #region CALLBACKS

    private void OnVideoPlay ()
    {
        controlImage.sprite = pauseSprite;
    }

    private void OnVideoPaused ()
    {
        controlImage.sprite = playSprite;
        SetSpinner(false);
    }

    private void OnVideoChanged (bool success)
    {
        // Controls stay hidden until OnVideoPrepared; a successful change shows the spinner in the
        // meantime.
        HideControls();

        if (success)
        {
            SetSpinner(true);
        }
    }

    /// <summary>
    /// Each flag is cleared only when the opposite callback stops its coroutine, not when the
    /// coroutine finishes. A second start of the same kind therefore waits for the other callback.
    /// </summary>
    private bool m_enableSpinnerRunning = false;
    private bool m_disableSpinnerRunning = false;
    private Coroutine enableSpinnerCoroutine;
    private Coroutine disableSpinnerCoroutine;

    private void OnVideoPlayLoading ()
    {
        if (m_enableSpinnerRunning)
        {
            // Stopping the pending show keeps it from overriding the hide started below.
            StopCoroutine(enableSpinnerCoroutine);
            m_enableSpinnerRunning = false;
        }
        if (!m_disableSpinnerRunning)
        {
            m_disableSpinnerRunning = true;
            disableSpinnerCoroutine = StartCoroutine(SetSpinnerCoroutine(false));
        }
    }

    private void OnVideoPlayLoaded ()
    {
        if (m_disableSpinnerRunning)
        {
            StopCoroutine(disableSpinnerCoroutine);
            m_disableSpinnerRunning = false;
        }
        if (!m_enableSpinnerRunning)
        {
            m_enableSpinnerRunning = true;
            enableSpinnerCoroutine = StartCoroutine(SetSpinnerCoroutine(true));
        }
    }

    private void OnVideoPrepared ()
    {
        ShowControls();
    }

    private IEnumerator SetSpinnerCoroutine (bool enabled)
    {
        if (enabled)
        {
            // Waits until the controller's time moves before showing the spinner.
            while (controller.previousFullTime == controller.currentFullTime)
            {
                yield return new WaitForEndOfFrame();
            }

            //quick fix to a plugin issue
            if (controller.mediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
            {
                SetSpinner(true);
            }
        }
        else
        {
            // The hide is deferred to the end of the frame.
            yield return new WaitForEndOfFrame();

            //quick fix to a plugin issue
            if (controller.mediaPlayer.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED)
            {
                SetSpinner(false);
            }
        }
    }

    private void SetSpinner (bool enabled)
    {
        if (enabled)
        {
            spinner.gameObject.SetActive(true);
        }
        else
        {
            spinner.gameObject.SetActive(false);
        }
    }

    #endregion

    #region UI CALLBACKS

    public void OnClickPlayVideo ()
    {
        // The controller switches between play and pause; the icon follows through OnVideoPlay and
        // OnVideoPaused.
        controller.TogglePlayMode();
    }

    public void OnBeginDragSeekVideo ()
    {
        // Playback stays paused during a drag; OnPointerUpSeekVideo resumes it at the slider's
        // value.
        controller.Pause();
    }

    public void OnPointerDownSeekVideo ()
    {
        controller.Pause();
    }

    public void OnPointerUpSeekVideo ()
    {
        PlayVideoAtSeek();
    }

    #endregion
}
