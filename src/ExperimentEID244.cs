/*
 * Opens a live teaser popup at startup for subscribed users enrolled in the EID244 experiment.
 * Awake hooks into the kids mode setup event. On the first setup, and only when no previous app
 * screen is recorded, the experiment's video and scheduling URL are read into fields. The popup
 * then opens right away, or after the tutorial finishes if one has to be shown.
 */
using UnityEngine;
using static Belsadex.Bravetor.Analytics.Events;

public class ExperimentEID244 : MonoBehaviour
{
	private const string EXPERIMENT_NAME = "EID244";

	[Header ("Scripts")]
	public KidsModeController kidsMode;

	private string m_learnMoreVideo;
	private string m_schedulingURL;

	private void Awake ()
	{
		kidsMode.OnSetup += OnKidsModeSetup;
	}

	private void OnKidsModeSetup (bool firstInit)
	{
		if (ExperimentMgr.GetInstance().inExperiment(EXPERIMENT_NAME))
		{
			User user = RalrezoManager.GetInstance ().user;
			// If is first init and client is subscribed and enter to app
			if (firstInit && user.Subscribed && AppController.GetInstance().lastAppScreen == AppScreen.None)
			{
				JSON expData = ExperimentMgr.GetInstance().getExperiment(EXPERIMENT_NAME);
				m_learnMoreVideo = expData.ToString("learnMoreVideo", "");
				m_schedulingURL = expData.ToString("schedulingURL", "");

				if (TutorialMgr.GetInstance().HasToShowTutorial())
				{
					// Deferred to the tutorial's finish event; m_learnMoreVideo and
					// m_schedulingURL are already set when it fires.
					TutorialMgr.GetInstance().OnFinish += OpenSchedulingPopup;
				}
				else
				{
					OpenSchedulingPopup();
				}
			}
		}
	}
	
	private void OpenSchedulingPopup ()
	{
		LKLiveTeaserController popup = LKLiveTeaserController.Open(LKLiveTeaserController.ScreenType.Popup);
		popup.Setup(m_learnMoreVideo, m_schedulingURL);
	}
}
