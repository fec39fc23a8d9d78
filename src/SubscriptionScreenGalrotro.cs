/*
 * Screen hosting the Galrotro offers. During Setup it hands the subscription controller to its
 * GalrotroSubscriptionController, and it forwards buy clicks by option index.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Analytics;

public class SubscriptionScreenGalrotro : SubscriptionScreen
{
	public GalrotroSubscriptionController galrotroController;

	public override Name ScreenName
	{
		get { return Name.Galrotro; }
	}

	public override void Setup(SubscriptionController controller)
	{
		base.Setup(controller);

		galrotroController.controller = controller;
	}

	public override void Show()
	{
		base.Show();

		Events.Galrotro.SendEnterGalrotro();

		AppController.AddBack(Back);
	}

	// Events

	public void ON_CLICK_BACK()
	{
		Back();
	}

	public void ON_CLICK_BUY_OPTION(int option)
	{
		galrotroController.BuyProduct(option);
	}

	// Functions

	void Back()
	{
		AppController.RemoveBack(Back);

		// On the Galrotro platform, back closes the whole flow and returns before the back event
		// is sent. Elsewhere it returns to the onboarding or main paywall.
		if(Config.platform == Config.Platform.Galrotro)
		{
			controller.Hide();
			return;
		}
		else
		{
			Hide();

			if (AppController.GetInstance().appScreen == AppScreen.OnBoarding)
			{
				controller.GoTo(Name.PayOnBoarding);
			}
			else
			{
				controller.GoTo(Name.PayMain);
			}
		}
		Events.Galrotro.SendBackGalrotro();
	}
}
