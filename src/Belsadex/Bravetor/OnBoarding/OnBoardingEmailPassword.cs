/*
 * Email-and-password sub-screen that binds the OnBoardingManager on entry and hides its error
 * text, so a message from an earlier visit does not carry over.
 */
using UnityEngine.UI;

namespace Belsadex.Bravetor.OnBoarding
{
    public class OnBoardingEmailPassword : OnBoardingSubScreen 
    {
        public Text errorText;

        public override void Enter()
        {
            onBoarding = UIMgr.GetInstance().GetController<OnBoardingManager>();

            errorText.gameObject.SetActive (false);
        }

        public override void NextScreen()
        {

        }

        public override void PreviousScreen()
        {
        }
    }
}
