/*
 * One row in the disk manager for a downloaded or downloading activity. Awake links the components
 * and action scripts, and the manager then calls Init with the activity and itself. Init colours
 * the row, starts lazy icon loading and draws either the size label or a progress bar. Deletion
 * goes through a manager dialog whose callback deletes the batch or cancels the download. Kill
 * then fades the row, destroys it and asks the manager to refresh. The scroll notifier hides and
 * shows the row through the ScrollChild methods.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DiskItemController : MonoBehaviour, ScrollNotifyVisible.ScrollChild
{
    #region Attributes

    [HideInInspector]
    public DiskItemComponents components;
    [HideInInspector]
    public DiskItemActions actions;

    [HideInInspector]
    public ActivityInterface activity;
    [HideInInspector]
    public DiskMgrController diskMgr;

    /// <summary>
    /// The running progress-bar coroutine, kept so ShowProgressBar can stop it before starting
    /// another.
    /// </summary>
    private Coroutine m_co_progress;

    /// <summary>
    /// Set once deletion starts; it blocks a second delete dialog while the row fades out.
    /// </summary>
    private bool m_isDeleting;

    #endregion


    #region Main

    private void Awake()
    {
        Setup();
    }

    private void Setup()
    {
        components = GetComponent<DiskItemComponents>();
        actions = GetComponent<DiskItemActions>();
        actions.controller = this;

        m_isDeleting = false;
    }

    /// <summary>
    /// Needs Awake to have run first, since components is filled in Setup.
    /// </summary>
    public void Init(ActivityInterface activity, DiskMgrController diskMgr)
    {
        // Params
        this.activity = activity;
        this.diskMgr = diskMgr;


        // Setup UI
        components.background.color = activity.ColorBackground;
        components.icon.color = Color.clear;


        // Setup lazy loading
        components.lazyIcon.Setup(activity.IconURL, components.icon);
        components.lazyIcon.Enable();


        // Setup loading bar
        SetupLoadingBar();


        // Refresh UI
        RefreshUI();
    }

    public void Kill(bool animated = false)
    {
        if (animated)
        {
            // The row fades for 0.5 s before it is destroyed, and the manager's RefreshUI runs
            // after that.
            components.itemCanvasGroup.DOFade(0f, 0.5f).OnComplete(delegate
            {
                _Kill();
            });
        }
        else
        {
            _Kill();
        }
    }
    private void _Kill()
    {
        Destroy(this.gameObject);
        diskMgr.RefreshUI();
    }

    #endregion


    #region Delete Content

    public void DeleteItem()
    {
        // Download in progress
        if (activity.IsDownloading())
        {
            diskMgr.OpenDialog(DiskMgrController.DialogType.CANCEL_ITEM, delegate (bool success)
            {
                if (success)
                {
                    // Checked again because the download may have finished while the dialog was
                    // open; in that case nothing is cancelled.
                    if (activity.IsDownloading())
                    {
                        CancelDownload();
                    }
                }
            }, this);
        }
        // Delete Data normally
        else
        {
            // If it's not deleting already
            if (!m_isDeleting)
            {
                diskMgr.OpenDialog(DiskMgrController.DialogType.DELETE_ITEM, delegate (bool success)
                {
                    if (success)
                    {
                        DeleteDiskContent();
                    }
                }, this);
            }
        }
    }

    public void DeleteDiskContent()
    {
        m_isDeleting = true;

        // Delete data
        activity.GetBatchAll().Delete();

        // Delete item from UI
        Kill(true);
    }

    public void CancelDownload()
    {
        // Cancel
        activity.CancelDownload();

        // Delete item from UI
        Kill(true);
    }

    #endregion


    #region UI

    private void RefreshUI()
    {
        UpdateIconWidth();

        // File size text
        if (activity.IsDownloaded(false))
        {
            ResourcesMgr.BatchObject batch = activity.GetBatch();
            // For example, a GetSizeInMB result of 12.5 shows as "12.5 MB".
            components.fileSizeText.text = string.Format("{0} MB", batch.GetSizeInMB());
            components.fileSizeContainer.SetActive(true);
        }
        else
        {
            components.fileSizeContainer.SetActive(false);
        }

        // Check if activity is downloading
        if (activity.IsDownloading())
        {
            ShowProgressBar();
        }
    }

    private void UpdateIconWidth()
    {
        // The width comes from ButtonSize, and a height delta of 0 keeps the anchor-defined
        // height; any other ButtonSize value leaves the width unchanged.
        switch (activity.ButtonSize)
        {
            // 267
            case "small":
                components.iconRect.sizeDelta = new Vector2(267f, 0f);
                break;
            // 413
            case "medium":
                components.iconRect.sizeDelta = new Vector2(413f, 0f);
                break;
            // 860
            case "big":
                components.iconRect.sizeDelta = new Vector2(860f, 0f);
                break;
        }
    }

    private void SetupLoadingBar()
    {
        if (activity.IsDownloading())
        {
            // The fill shows what remains: a progress of 0.3 gives 0.7, so the bar empties as the
            // download ends.
            components.loadingBar.fillAmount = 1 - activity.GetProgress();
        }
        else
        {
            components.loadingBar.fillAmount = 0f;
        }
    }

    private void ShowProgressBar()
    {
        if (m_co_progress != null)
        {
            // Stops any running updater, so two coroutines never drive the same bar.
            StopCoroutine(m_co_progress);
        }

        m_co_progress = StartCoroutine(UpdateLoadingBar());
    }

    IEnumerator UpdateLoadingBar()
    {
        float speed = 0f;

        while (activity.IsDownloading())
        {
            // SmoothDamp eases toward 1 - progress with about one second of lag, carrying its
            // velocity in speed from frame to frame.
            components.loadingBar.fillAmount = Mathf.SmoothDamp(
                components.loadingBar.fillAmount, 
                (1 - activity.GetProgress()),
                ref speed, 1f);

            yield return null;
        }

        // Once the download stops, whatever fill is left tweens to 0 in 0.25 s, and RefreshUI
        // redraws the size label.
        DOTween.To(() => { return components.loadingBar.fillAmount; }, x =>
        {
            components.loadingBar.fillAmount = x;
        }, 0f, 0.25f);

        RefreshUI();
    }

    #endregion


    #region Scroll Notify

    public void OnInvisible()
    {
        // Only alpha and raycasts change; the object stays active, so its layout and size are
        // kept.
        components.itemCanvasGroup.alpha = 0f;
        components.itemCanvasGroup.blocksRaycasts = false;
    }

    public void OnVisible()
    {
        components.itemCanvasGroup.alpha = 1f;
        components.itemCanvasGroup.blocksRaycasts = true;
    }

    public RectTransform GetRectTransform()
    {
        // Supplies the rect that ScrollNotifyVisible.ScrollChild asks for.
        return components.itemRect;
    }

    #endregion
}
