/*
 * Shows localized subtitle text when the video's current time hits a time key from the current
 * activity's subtitle table. A video change empties the table and, on success, loads it from the
 * current activity; each time change looks the current time up in it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoSubtitles : VideoModule
{
    #region VARIABLES
    [Header("Subtitles")]
    public CanvasGroup subtitleCanvas;
    public Text subtitlesText;
    private ActivityVideoRaw.Subtitle currentSubtitle;
    private Dictionary<int, ActivityVideoRaw.Subtitle> m_subtitles = new Dictionary<int,ActivityVideoRaw.Subtitle>();
    #endregion

    #region OVERRIDES
    public override void Setup ()
    {
        controller.OnVideoTimeChanged += OnVideoTimeChanged;
        controller.OnVideoChanged += OnVideoChanged;
    }

    public override void ResetUI ()
    {
        subtitleCanvas.alpha = 0f;
        subtitlesText.text = string.Empty;
    }
    #endregion

    public void OnVideoTimeChanged ()
    {
        SyncSubtitles();
    }

    public void OnVideoChanged (bool success)
    {
        // Starting empty means a failed change or a missing activity leaves no subtitles to match.
        m_subtitles = new Dictionary<int, ActivityVideoRaw.Subtitle>();
        if (success)
        {
            SetSubtitles();
        }
    }

    private void SetSubtitles ()
    {
        // The direct cast requires the current activity to be an ActivityVideoRaw or null.
        ActivityVideoRaw activity = (ActivityVideoRaw)ActivityPlaylistMgr.GetInstance().CurrentActivity;
        if (activity != null)
        {
            m_subtitles = activity.Subtitles;
        }
    }

    private void SyncSubtitles ()
    {
        // Only times that exactly match a key act. An empty key or missing text clears the
        // display, and any other match shows its text.
        if (m_subtitles.TryGetValue(controller.currentTime, out currentSubtitle))
        {
            if (string.IsNullOrEmpty(currentSubtitle.key))
            {
                ResetUI();
                return;
            }

            string newSubtitle = Localization.GetText(currentSubtitle.key);

            if (string.IsNullOrEmpty(newSubtitle))
            {
                ResetUI();
                return;
            }
            // The text stays until a later matching key replaces or clears it.
            subtitlesText.text = newSubtitle;
            subtitleCanvas.alpha = 1f;
        }
	}
}
