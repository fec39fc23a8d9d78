/*
 * Abstract paywall base that always reports itself as PayMain. Setup shows the Galrotro button
 * only when config enables it, and swaps the first feature image for one app code. Show selects
 * the original product for purchase and registers Back, and Hide unregisters it. Teaser buttons
 * instantiate a teaser prefab from Resources, and premium starts the controller's purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Analytics;

public abstract class SubscriptionScreenPay : SubscriptionScreen
{
	public GameObject galrotroButton;
	public Image feature1Image;

	public override Name ScreenName
	{
		get { return Name.PayMain; }
	}

	public override void Setup(SubscriptionController controller)
	{
		base.Setup(controller);

		SetGalrotroButton();
		ChangeFeature1Image();
	}

	public override void Show()
	{
		base.Show();

		Events.SetContextParam(Events.Context.Subscription, Events.Parameter.PaymentScreen, "paywall");

		// Resets the product to buy in case the offer screen selected the offer earlier.
		controller.payment.SetOriginalForBuy();

		AppController.AddBack(Back);
	}

	public override void Hide()
	{
		base.Hide();

		AppController.RemoveBack(Back);
	}

	// Events

	public void ON_CLICK_TEASER_ADDITIONAL_MATERIAL()
	{
		ShowTeaserAdditionalMaterial();
	}

	public void ON_CLICK_TEASER_OFFLINE()
	{
		ShowTeaserOffline();
	}

	public void ON_CLICK_TEASER_MULTIPROFILE()
	{
		ShowTeaserMultiProfile();
	}

	public void ON_CLICK_TEASER_REPORTS()
	{
		ShowTeaserReports();
	}

	public void ON_CLICK_BASIC()
	{
		Hide();
		controller.Hide();
	}

	public void ON_CLICK_PREMIUM()
	{
		// Premium leaves this screen shown and only unregisters its back handler before buying.
		AppController.RemoveBack(Back);
		controller.Buy();
	}

	public void ON_CLICK_GALROTRO()
	{
		controller.GoTo(Name.Galrotro);
	}

	public void ON_CLICK_BACK()
	{
		Back();
	}

	// Functions

	private void SetGalrotroButton()
	{
		bool isActive = GalrotroSubscriptionController.EnableGalrotroButton();
		galrotroButton.SetActive(isActive);
	}

	private void ChangeFeature1Image()
	{
		var standaloneData = Config.StandaloneData.GetStandaloneData();
		if (standaloneData.appCode == "LK_ZH")
		{
			// Only the app code "LK_ZH" gets the qualityContent sprite. Other apps keep the image
			// set in the scene.
			feature1Image.sprite = controller.components.qualityContent;
		}
	}

	private void ShowTeaserAdditionalMaterial()
	{
		ShowTeaser ("content", "Interface/Teaser/UI - Teaser Additional Material");
	}

	private void ShowTeaserOffline()
	{
		ShowTeaser ("offline", "Interface/Teaser/UI - Teaser Offline");
	}

	private void ShowTeaserMultiProfile()
	{
		ShowTeaser ("multi_profile", "Interface/Teaser/UI - Teaser MultiProfile");
	}

	private void ShowTeaserReports()
	{
		ShowTeaser ("reports", "Interface/Teaser/UI - Teaser Reports");
	}

	private void ShowTeaser(string feature, string teaserPath)
	{
		Events.Teaser.SendTeaserEnter("paywall", feature, string.Empty);

		// The prefab at teaserPath must exist under Resources and carry a TeaserMgr component, or
		// this line throws.
		TeaserMgr teaser = Instantiate(Resources.Load<GameObject>(teaserPath)).GetComponent<TeaserMgr>();

		teaser.source = "paywall";
		teaser.feature = feature;
		teaser.ShowPayWall = false;

		Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Feature, feature);
	}

	// Callbacks

	private void Back()
	{
		Hide();
		controller.Hide();
	}
}
