/*
 * Onboarding pay screen. On Setup it hides the basic button for users in the OnboardingNoTrial
 * experiment, and on each Show it tells the payment object to pick the onboarding product to buy.
 */
using UnityEngine;

public class SubscriptionScreenPayOnBoarding : SubscriptionScreenPay
{
	public override SubscriptionScreen.Name ScreenName { get { return SubscriptionScreen.Name.PayOnBoarding; } }

	public GameObject basicButton;

	public override void Setup(SubscriptionController controller)
	{
		base.Setup(controller);

		CheckExperiments();
	}

	public override void Show()
	{
		base.Show();

		controller.payment.SetOnboardingProductToBuy();
	}
	
	private void CheckExperiments()
	{
		if (ExperimentMgr.GetInstance().inExperiment("OnboardingNoTrial"))
		{
			ExperimentNoTrial();
		}
	}

	private void ExperimentNoTrial()
	{
		basicButton.SetActive(false);
	}
}
