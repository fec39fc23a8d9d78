/*
 * Profile-created sub-screen: entering it binds the manager and stops the "Gears" sound through
 * AudioEngine; moving on advances one sub-screen and reports the program as created, and back does
 * nothing.
 */
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingProfileCreated : OnBoardingSubScreen 
    {
        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();
            AudioEngine.StopSound("Gears");
        }

        public override void NextScreen()
        {
            onBoarding.NextSubScreen(TransitionEffect.Fade);
            
            Analytics.Events.OnBoardingSignup.SendProgramCreated();
        }

        public override void PreviousScreen()
        {
        }
    }
}
