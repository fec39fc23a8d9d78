using UnityEngine;

namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// Second classic post-onboarding step (how the app helps); the plans panel follows.
	/// </summary>
	public class OnBoardingPostOnBoardingHelp : OnBoardingSubScreen
	{
		public override void Enter()
		{
			AppController.GetInstance().appScreen = AppScreen.OnBoarding;
			onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
			PlayerPrefs.SetString("ShowPostOnboarding", "True");
		}

		public override void NextScreen()
		{
			Analytics.Events.OnBoardingSignup.SendSignupPostOnBoardingHelp(string.Empty);
			onBoarding.NextSubScreen(TransitionEffect.Fade);
		}

		public override void PreviousScreen()
		{
			onBoarding.PreviousSubScreen();
		}
	}
}
