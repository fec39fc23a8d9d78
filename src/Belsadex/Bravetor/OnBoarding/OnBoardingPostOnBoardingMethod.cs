using UnityEngine;

namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// First classic post-onboarding step (the learning method); entering it keeps post-onboarding
	/// pending until the basic-plan button turns it off.
	/// </summary>
	public class OnBoardingPostOnBoardingMethod : OnBoardingSubScreen
	{
		public override void Enter()
		{
			AppController.GetInstance().appScreen = AppScreen.OnBoarding;
			onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
			PlayerPrefs.SetString("ShowPostOnboarding", "True");
			Analytics.Events.SetContextParam(Analytics.Events.Context.Launcher, Analytics.Events.Parameter.Source, Analytics.Events.Value.PostOnboarding);
		}

		public override void NextScreen()
		{
			Analytics.Events.OnBoardingSignup.SendSignupPostOnBoardingMethod(string.Empty);
			onBoarding.NextSubScreen(TransitionEffect.Fade);
		}

		public override void PreviousScreen()
		{
		}
	}
}
