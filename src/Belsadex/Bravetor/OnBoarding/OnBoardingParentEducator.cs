/*
 * Parent-or-educator sub-screen: besides stepping forward and back through the manager, it can
 * jump straight to the Educator flow, or to the Login flow while logging a login start tagged
 * signup_person; OnBoardingTriggers calls GoToEducator.
 */
namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingParentEducator : OnBoardingSubScreen 
    {
        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
        }

        public override void NextScreen()
        {
            onBoarding.NextSubScreen(TransitionEffect.Fade);
        }

        public override void PreviousScreen()
        {
            onBoarding.PreviousSubScreen();
        }

        public void GoToEducator()
        {
            onBoarding.GoToFlow (Flow.Educator, TransitionEffect.Fade);
        }
        
        public void GoToLogin()
        {
            onBoarding.GoToFlow (Flow.Login, TransitionEffect.Fade);
            Analytics.Events.OnBoardingLogin.SendLoginStart("signup_person");
        }
    }
}
