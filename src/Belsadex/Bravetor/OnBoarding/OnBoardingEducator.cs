/*
 * Educator sign-up sub-screen: on entry it looks up the shared OnBoardingManager and reports the
 * educator choice to analytics, and forward and back each move one sub-screen through that
 * manager.
 */
namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingEducator : OnBoardingSubScreen 
    {
        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
            Analytics.Events.OnBoardingSignup.SendSignupPerson("educator");
        }

        public override void NextScreen()
        {
            onBoarding.NextSubScreen(TransitionEffect.Fade);
        }

        public override void PreviousScreen()
        {
            onBoarding.PreviousSubScreen();
        }
    }
}
