/*
 * Debug-panel actions for the running app: wiping PlayerPrefs, opening the Reporter console,
 * deleting the downloads folder, toggling a time-scale pause and skipping the running tutorial
 * video. The pause flag and the button label share state through Refresh, which DebugPage calls by
 * message when this page is shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugApp : MonoBehaviour
{
    public Text pauseEnableText;

    /// <summary>
    /// Starts true to match the near-zero time scale that DebugMode.Open sets while the panel is
    /// open.
    /// </summary>
    private bool m_paused = true;

    public void Refresh()
    {
        pauseEnableText.text = m_paused ? "Resume app" : "Pause app";
    }

    public void OnDeletePlayerData()
    {
        // Clear Local Storage
        PlayerPrefs.DeleteAll();
    }

    public void OnShowConsole()
    {
        if (Reporter.instance != null)
        {
            Reporter.instance.doShow();
        }
    }

    public void OnDeleteDownloads()
    {
        // Delete downloads folder
        string downloadsPath = System.IO.Path.Combine(AppController.GetPersistentDataPath(), "Downloads");
        if (System.IO.Directory.Exists(downloadsPath))
        {
            // The delete is recursive, so nested files go too; it is skipped when the folder is
            // absent.
            System.IO.Directory.Delete(downloadsPath, true);
        }

        // Refresh Home Screen
        UIMgr.GetInstance().GetController<IHome>().RefreshUI();

        DebugSystem.Log("downloads deleted");
    }

    public void OnPauseEnable()
    {
        // The scale is set from the old flag before it flips: paused gives 1, running gives
        // float.Epsilon.
        Time.timeScale = (m_paused) ? 1 : float.Epsilon;
        m_paused = !m_paused;
        Refresh();
    }

    public void OnSkipTutorial()
    {
        KidsModeController kids = UIMgr.GetInstance().GetController<KidsModeController>();
        if (kids != null && TutorialMgr.GetInstance().IsTutorialRunning())
        {
            kids.kidsVideo.videoSeekSlider.value = 0.95f;
            kids.kidsVideo.PlayVideoAtSeek(true);
        }
    }
}
