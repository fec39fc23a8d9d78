/*
 * Pooled tile for one activity in the kids carousel. Activate fills it from the pool parameters
 * Activity and Selected: it loads the icon lazily and applies the colour, the selection scale and
 * the new-activity particles. Deactivate hides it, cleans the icon loader and stops the particles.
 * A click reaches Run through the KidsActivityActions component wired in Awake, and Run hands the
 * activity to the KidsModeController.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class KidsActivityController : IPooleableObject
{
    private const float SCALE_SELECTED = 1.1f;
    private const float SCALE_DURATION = .5f;

    [HideInInspector]
    public KidsActivityActions actions;
    
    public Image background;
    public Image icon;
    public CanvasGroup canvasGroup;

    public LazyloadingComponent lazyIcon;
    public Image selectedImage;
    public RectTransform wrapper;
    public ParticleSystem giftParticles;

    public ActivityInterface activity;

    private bool m_selected = false;

    private KidsModeController m_kidsModeController;


    private void Awake()
    {
        // Requires a KidsActivityActions on the same GameObject; the back-reference lets the click
        // handler reach this tile.
        actions = GetComponent<KidsActivityActions>();
        actions.controller = this;
    }

    public override void Activate(PoolMgr.ParamsObject paramsObj)
    {
        // Clear UI
        lazyIcon.Clean();

        // Activity
        ActivityInterface paramActivity = (ActivityInterface)paramsObj.GetParam("Activity");
        activity = paramActivity;

        // Icon
        lazyIcon.Setup(activity.IconURL, icon);
        lazyIcon.Load();

        // Activate canvas
        canvasGroup.interactable = true;
        canvasGroup.alpha = 1f;
        canvasGroup.blocksRaycasts = true;

        // Select
        m_selected = false;
        bool selected = (bool)paramsObj.GetParam("Selected");
        SetSelected(selected, false);

        // Lesson color
        background.color = activity.ColorBackground;

        // Update download data & status
        activity.UpdateDownloadStatus();
        // Don't need to listen download events because
        // the LazyLoadingComponent will make this for us

        lazyIcon.RefreshUI();
        RefreshUI();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // Deactivate canvas
        canvasGroup.interactable = false;
        canvasGroup.alpha = 0f;
        canvasGroup.blocksRaycasts = false;

        // Clear UI
        lazyIcon.Clean();

        // Conffeti
        giftParticles.Stop();
    }

    public void Run(bool userAction = false)
    {
        // Looked up on first use and cached.
        if (m_kidsModeController == null)
            m_kidsModeController = UIMgr.GetInstance().GetController<KidsModeController>();

        m_kidsModeController.SelectActivity(activity, userAction);
    }

    public void SetSelected(bool selected, bool animated = true)
    {
        // Activate/Deactivate selection image
        selectedImage.gameObject.SetActive(selected);

        // Scale to select/unselect
        bool selection_changed = m_selected != selected;

        if (animated)
        {
            // Animated changes tween only when the state actually flips, killing any running scale
            // tween first; selecting scales to 1.1 over 0.5 seconds.
            if (selection_changed)
            {
                wrapper.DOKill();

                if (selected)
                    wrapper.DOScale(SCALE_SELECTED, SCALE_DURATION);
                else
                    wrapper.DOScale(1f, SCALE_DURATION);
            }
        }
        else
        {
            if (selected)
                wrapper.localScale = Vector3.one * SCALE_SELECTED;
            else
                wrapper.localScale = Vector3.one;
        }

        m_selected = selected;
    }

    public void RefreshUI()
    {
        if (activity.IsNew())
        {
            // Conffeti
            giftParticles.gameObject.SetActive(true);
            // Advancing the system 4 seconds before playing makes the particles appear already
            // under way.
            giftParticles.Simulate(4f);
            giftParticles.Play();
        }
        else
        {
            giftParticles.gameObject.SetActive(false);
            giftParticles.Stop();
            // Clear removes any live particles, so a reused tile shows none.
            giftParticles.Clear();
        }
    }
}
