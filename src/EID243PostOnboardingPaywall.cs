/// <summary>
/// Paywall step of the EID243 post-onboarding: entry opens the EID243 starter subscription screen
/// and subscribes NextScreen to the controller's OnHide, so closing the paywall advances the flow;
/// NextScreen unsubscribes first so later hides do not advance again, and back returns one
/// sub-screen.
/// </summary>
public class EID243PostOnboardingPaywall : Belsadex.Bravetor.OnBoarding.OnBoardingSubScreen 
{
    private SubscriptionScreenPay payScreen;

    public override void Enter()
    {
       
        onBoarding = UIMgr.GetInstance().GetController<Belsadex.Bravetor.OnBoarding.OnBoardingManager>();

        SubscriptionController.GetInstance().Show(false, SubscriptionScreen.Name.EID243_PaywallStarter, null);

        SubscriptionController.GetInstance().OnHide += NextScreen;

    }

    public override void NextScreen()
    {
        SubscriptionController.GetInstance().OnHide -= NextScreen;
        onBoarding.NextSubScreen(Belsadex.Bravetor.OnBoarding.TransitionEffect.Fade);
    }

    public override void PreviousScreen()
    {
        onBoarding.PreviousSubScreen();
    }
}
