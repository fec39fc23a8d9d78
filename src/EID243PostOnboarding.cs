/*
 * First EID243 post-onboarding screen: entry marks the app as in onboarding, sets
 * ShowPostOnboarding to "True", removes NotFirstAccountLogin and sets the launcher analytics
 * source to post-onboarding; next logs the method step and advances, and back does nothing.
 */
using UnityEngine;
using Analytics = Belsadex.Bravetor.Analytics;

public class EID243PostOnboarding : Belsadex.Bravetor.OnBoarding.OnBoardingSubScreen 
{
    public override void Enter()
    {
        AppController.GetInstance().appScreen = AppScreen.OnBoarding;
        onBoarding = UIMgr.GetInstance().GetController<Belsadex.Bravetor.OnBoarding.OnBoardingManager>();
        // ON_CLICK_POST_ONBOARDING_BASIC writes "False" to this key when onboarding finishes.
        PlayerPrefs.SetString("ShowPostOnboarding", "True");
        PlayerPrefs.DeleteKey("NotFirstAccountLogin");

        Analytics.Events.SetContextParam(Analytics.Events.Context.Launcher, Analytics.Events.Parameter.Source, Analytics.Events.Value.PostOnboarding);
    }

    public override void NextScreen()
    {
        Analytics.Events.OnBoardingSignup.SendSignupPostOnBoardingMethod (string.Empty);
        onBoarding.NextSubScreen (Belsadex.Bravetor.OnBoarding.TransitionEffect.Fade);
    }

    public override void PreviousScreen()
    {
        
    }
}
