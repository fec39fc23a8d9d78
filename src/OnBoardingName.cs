/*
 * Child-name sub-screen: Send rejects an empty field with a localized error shown for 2 seconds,
 * and otherwise stores the name on the shared user, reports it and advances.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.OnBoarding;
using Belsadex.Bravetor.Core.UI;
using InputField = Belsadex.Bravetor.Core.UI.InputField;
using Analytics = Belsadex.Bravetor.Analytics;

public class OnBoardingName : OnBoardingSubScreen 
{
    public InputField nameInput;
    public Text errorText;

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

    public void Send()
    {
        // Only an empty field is rejected; on rejection childName keeps its previous value, "Your
        // Child" unless set earlier.
        if (string.IsNullOrEmpty(nameInput.text))
        {
            onBoarding.ShowErrorInfo(Localization.GetText("onBoarding.nameInputErrorEmpty"), errorText, 2);
            return;
        }

        onBoarding.user.childName = nameInput.text;
        Analytics.Events.OnBoardingSignup.SendSignupName(onBoarding.user.childName.ToString());
        NextScreen();
    }
}
