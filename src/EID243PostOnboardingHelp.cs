/*
 * Help screen of the EID243 post-onboarding sequence, with the same entry steps as
 * EID243PostOnboarding, so the preference flags and launcher source are set whichever of the two
 * is entered; next logs the help step and advances.
 */
using UnityEngine;
using Analytics = Belsadex.Bravetor.Analytics;

public class EID243PostOnboardingHelp : Belsadex.Bravetor.OnBoarding.OnBoardingSubScreen 
{
    public override void Enter()
    {
        AppController.GetInstance().appScreen = AppScreen.OnBoarding;
        onBoarding = UIMgr.GetInstance().GetController<Belsadex.Bravetor.OnBoarding.OnBoardingManager>();
        // Setting the flag here as well keeps post-onboarding pending even when this screen is
        // reached first.
        PlayerPrefs.SetString("ShowPostOnboarding", "True");
        PlayerPrefs.DeleteKey("NotFirstAccountLogin");
        Analytics.Events.SetContextParam(Analytics.Events.Context.Launcher, Analytics.Events.Parameter.Source, Analytics.Events.Value.PostOnboarding);
    }

    public override void NextScreen()
    {
        Analytics.Events.OnBoardingSignup.SendSignupPostOnBoardingHelp(string.Empty);
        onBoarding.NextSubScreen(Belsadex.Bravetor.OnBoarding.TransitionEffect.Fade);
    }

    public override void PreviousScreen()
    {
        
    }
}
