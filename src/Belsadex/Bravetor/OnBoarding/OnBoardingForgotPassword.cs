/*
 * Forgot-password sub-screen: its next action jumps to the flow in flowToGo, Signup by default,
 * and registers ON_CLICK_BACK as the app's back action, while back returns one sub-screen.
 */
namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingForgotPassword : OnBoardingSubScreen 
    {
        [ReadOnly]
        public Flow flowToGo = Flow.Signup;

        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
        }

        public override void NextScreen()
        {
            onBoarding.GoToFlow(flowToGo, TransitionEffect.Fade);
            AppController.AddBack(onBoarding.Triggers.ON_CLICK_BACK);
        }

        public override void PreviousScreen()
        {
            onBoarding.PreviousSubScreen();
        }
    }
}
