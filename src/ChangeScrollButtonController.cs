/*
 * Drives an animated toggle button that switches the kids-mode view between activities and
 * history. ChangeButtonState picks an animator trigger from the requested state and from whether
 * the button was hidden or in another state. Show and Hide fire their own triggers and track
 * visibility in m_hidden. ON_CLICK asks the KidsModeController for the view opposite the current
 * state.
 */
using UnityEngine;


public class ChangeScrollButtonController : MonoBehaviour
{
    public enum ButtonState
    {
        Activities,
        History
    }

    private const string TO_EYE_TRIGGER = "ToEye";
    private const string TO_HOME_TRIGGER = "ToHome";
    private const string SHOW_TRIGGER = "Show";
    private const string HIDE_TRIGGER = "Hide";
    private const string EYE_START_VISIBLE_TRIGGER = "EyeStartVisible";
    private const string HOME_START_VISIBLE_TRIGGER = "HomeStartVisible";

    public Animator animator;

    private ButtonState m_buttonState;
    private KidsModeController m_kidsModeController;
    /// <summary>
    /// Starts true, so the first ChangeButtonState call plays a transition trigger rather than a
    /// start-visible one.
    /// </summary>
    private bool m_hidden = true;


    private void Start()
    {
        m_kidsModeController = UIMgr.GetInstance().GetController<KidsModeController>();
    }

    private void OnEnable()
    {
        // Replays the stored state on each enable, but only when history is available;
        // m_buttonState defaults to Activities before any call.
        if (ActivityHistoryMgr.GetInstance().ShouldShowHistory())
        {
            ChangeButtonState(m_buttonState);
        }
    }

    public void ChangeButtonState(ButtonState state)
    {
        // True when the state differs or the button is hidden: Activities to History fires ToHome,
        // while History again after Show fires HomeStartVisible.
        bool stateChanged = (m_buttonState != state) || m_hidden;

        switch (state)
        {
            case ButtonState.Activities:
                if (stateChanged)
                {
                    animator.SetTrigger(TO_EYE_TRIGGER);
                }
                else
                {
                    animator.SetTrigger(EYE_START_VISIBLE_TRIGGER);
                }
                break;

            case ButtonState.History:
                if (stateChanged)
                {
                    animator.SetTrigger(TO_HOME_TRIGGER);
                }
                else
                {
                    animator.SetTrigger(HOME_START_VISIBLE_TRIGGER);
                }
                break;
        }

        m_buttonState = state;
        m_hidden = false;
    }

    public void Show()
    {
        m_hidden = false;
        animator.SetTrigger(SHOW_TRIGGER);
    }

    public void Hide()
    {
        m_hidden = true;
        animator.SetTrigger(HIDE_TRIGGER);
    }

    public void ON_CLICK()
    {
        Belsadex.Bravetor.Analytics.Events.SetContextParam(Belsadex.Bravetor.Analytics.Events.Context.History, Belsadex.Bravetor.Analytics.Events.Parameter.Source, Belsadex.Bravetor.Analytics.Events.Value.Button);

        switch (m_buttonState)
        {
            case ButtonState.Activities:
                // From the activities state the switch happens only when history is available;
                // from history the return to activities is unconditional.
                if (ActivityHistoryMgr.GetInstance().ShouldShowHistory())
                {
                    m_kidsModeController.ChangeToHistory();
                }
                break;

            case ButtonState.History:
                m_kidsModeController.ChangeToActivities();
                break;
        }
    }
}
