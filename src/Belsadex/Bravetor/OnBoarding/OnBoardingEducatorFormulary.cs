/*
 * Educator account-creation sub-screen: entering it binds the OnBoardingManager, marks the app
 * screen as onboarding and reports the account step, while next and back step through the
 * manager's sub-screen list.
 */
namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingEducatorFormulary : OnBoardingSubScreen 
    {
        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
            AppController.GetInstance().appScreen = AppScreen.OnBoarding;

            Analytics.Events.OnBoardingSignup.SendEducatorCreateAccount();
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
