/*
 * Entry sub-screen of onboarding: it binds the manager, marks the app screen as onboarding and
 * reports the home view; next advances one sub-screen and back does nothing.
 */
namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingIntro : OnBoardingSubScreen 
    {
        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
            AppController.GetInstance().appScreen = AppScreen.OnBoarding;
            Analytics.Events.OnBoardingGeneral.SendOnboardingHome();
        }

        public override void NextScreen()
        {
            onBoarding.NextSubScreen(TransitionEffect.Fade);
        }

        public override void PreviousScreen()
        {
        }
    }
}
