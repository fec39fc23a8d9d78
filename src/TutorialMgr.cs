/*
 * Decides whether to run a one-time kids mode tutorial video, and runs it. Start reads a
 * PlayerPrefs flag, checks membership in the tutorial experiment, and looks up the activity named
 * in that experiment's "activity" field. StartTutorial plays that activity's video full screen
 * through KidsModeController. It ends either when the video ends or through StopTutorial. Both
 * send exit analytics and call FinishTutorial, which saves the flag, restores the kids mode screen
 * and raises OnFinish.
 */
using UnityEngine;
using DG.Tweening;

using static Belsadex.Bravetor.Analytics.Events;
using UnityEngine.Events;

public class TutorialMgr : ILogicMgr
{
    private const string KIDS_MODE_TUTORIAL_SHOWN = "kids_mode_tutorial_shown";
    static string TUTORIAL_EXPERIMENT_ID = "EID265";

    [HideInInspector]
    public ActivityInterface activity = null;

    public delegate void OnStartDelegate();
    public delegate void OnFinishDelegate();
    public event OnStartDelegate OnStart = null;
    public event OnFinishDelegate OnFinish = null;

    bool m_bTutorialShown = false;
    bool m_bTutorialRunning = false;
    KidsModeController m_kidsModeController = null;

    bool m_IsInExperiment = false;

    public TutorialMgr()
    {}
 
    public static TutorialMgr GetInstance()
    {
        return AppMgr.GetInstance().GetTutorialMgr();
    }

    public override void Start()
    {
        base.Start();
        // HasKey counts any stored value as shown.
        m_bTutorialShown = PlayerPrefs.HasKey(KIDS_MODE_TUTORIAL_SHOWN);
        m_IsInExperiment = ExperimentMgr.GetInstance().inExperiment(TUTORIAL_EXPERIMENT_ID);
        CalculateTutorialActivity();
    }
    
    public void StopTutorial()
    {
        // StartTutorial must have run first, since it sets m_kidsModeController.
        Tutorial.SendTutorialExit(activity.ID, m_kidsModeController.kidsVideo.GetAccumulatedPlayTime().ToString("0.00"), false);
        FinishTutorial();
    }

    public bool HasToShowTutorial()
    {
        return !m_bTutorialShown && activity != null && m_IsInExperiment;
    }

    public bool IsTutorialRunning()
    {
        return m_bTutorialRunning;
    }

    public void StartTutorial()
    {
        // When these checks fail, the tutorial is marked shown only in memory. PlayerPrefs is not
        // written, so the next launch checks again.
        if (activity != null && activity is ActivityVideoRaw && m_IsInExperiment)
        {
            m_bTutorialRunning = true;
            ActivityVideoRaw videoActivity = (ActivityVideoRaw)activity;
            string videoUrl = videoActivity.GetURL();

            m_kidsModeController = UIMgr.GetInstance().GetController<KidsModeController>();

            // FinishTutorial removes this handler, so a later video end in kids mode does not end
            // the tutorial again.
            m_kidsModeController.kidsVideo.OnEnd += OnVideoEnd;
            m_kidsModeController.LoadVideo(videoUrl);
            m_kidsModeController.kidsVideo.EnterFullScreen(0f);
            m_kidsModeController.kidsVideo.Show();

            Tutorial.SendTutorialEnter();
            if (OnStart != null)
                OnStart();
        }
        else
        {
            m_bTutorialShown = true;
        }
    }

    public void FinishTutorial()
    {
        PlayerPrefs.SetInt(KIDS_MODE_TUTORIAL_SHOWN, 1);
        m_bTutorialShown = true;
        m_bTutorialRunning = false;
        m_kidsModeController.kidsVideo.OnEnd -= OnVideoEnd;
        m_kidsModeController.kidsVideo.ExitFullScreen(0.25f);
        m_kidsModeController.kidsVideo.Stop();
        // Scrolls the list back to its start, without the second argument's effect, before
        // autoplay resumes.
        m_kidsModeController.scroll.GoTo(0, false);
        m_kidsModeController.PlayAutoplay();
        if (OnFinish != null)
            OnFinish();
    }

    void CalculateTutorialActivity()
    {
        string activityId = ExperimentMgr.GetInstance().getExperiment(TUTORIAL_EXPERIMENT_ID).ToString("activity", string.Empty);

        if (!string.IsNullOrEmpty(activityId))
        {
             activity = AppController.GetInstance().GetActivity(activityId);
        }
        else
        {
            activity = null;
        }
    }

    void OnVideoEnd()
    {
        // Same call as in StopTutorial except for the last argument: true here, false there.
        Tutorial.SendTutorialExit(activity.ID, m_kidsModeController.kidsVideo.GetAccumulatedPlayTime().ToString("0.00"), true);
        FinishTutorial();
    }
}
