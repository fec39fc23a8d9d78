using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Belsadex.Bravetor.OnBoarding;
using Belsadex.Bravetor.UI.ManageSubscription;
using com.amazon.device.iap.cpt;
using es.belsadex.stripewrapper;
using Prime31;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SubscriptionTests
{
	/// <summary>
	/// Shared by the helpers and the tests; this static state works because the assembly turns off
	/// test parallelization.
	/// </summary>
	static BackendServer server;
	/// <summary>
	/// Receipt count at launch, the baseline that Receipts() skips past.
	/// </summary>
	static int receiptsBefore;

	// A returning user's launch on a store (the build's platform, set before the first scene) to the kids' home set up.
	static KidsModeController Home(Config.Platform platform = Config.Platform.Google, string data = null, params string[] productsToCheck)
	{
		// Started without the first scene, so the platform and product list below are in place
		// before any scene reads them; a null data path gives a fresh folder.
		TestApp.StartReturningUser(data, false);
		server = Host.Server;
		// Reset on every launch because a test can switch the server to refusing receipts.
		server.AcceptReceipts = true;
		receiptsBefore = server.Receipts.Count;
		Config.platform = platform;
		// With no products given, params yields an empty array, not null.
		Config.StandaloneData.standalone.IAPProductsToCheck = productsToCheck;
		return TestApp.RunToKidsHome();
	}

	// The kids' home's premium button, through the parental gate, opens the paywall (on a new launch unless again).
	static SubscriptionController Paywall(Config.Platform platform = Config.Platform.Google, bool again = false)
	{
		(again ? UIMgr.GetInstance().GetController<KidsModeController>() : Home(platform)).actions.OnClickPremium();
		// The premium tap raises the gate first, and the paywall opens only after the gate is
		// answered.
		AnswerGate();
		Run(5);
		return SubscriptionController.GetInstance();
	}

	/// <summary>
	/// FindObjectsOfType skips inactive objects, so this returns null for a screen that exists but
	/// is hidden; Shown relies on that.
	/// </summary>
	static T Screen<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(); }

	static bool Shown<T>() where T : Component { return Screen<T>() != null; }

	// A grown-up answers the parental gate's multiplication.
	static void AnswerGate()
	{
		ParentalControl gate = Screen<ParentalControl>();
		// For a question such as "7 x 8 = ?", splitting on space, '=' and '?' leaves "7", "x" and
		// "8", and keeping the tokens that start with a digit gives [7, 8].
		int[] n = gate.question.text.Split(' ', '=', '?').Where(s => s.Length > 0 && char.IsDigit(s[0])).Select(int.Parse).ToArray();
		// The product is typed one digit at a time: 56 becomes ON_CLICK_NUMBER(5), then
		// ON_CLICK_NUMBER(6).
		foreach (char c in (n[0] * n[1]).ToString()) gate.ON_CLICK_NUMBER(c - '0');
	}

	static string[] Receipts() { return server.Receipts.Skip(receiptsBefore).ToArray(); }

	/// <summary>
	/// First throws if the server has no user with the app's current id.
	/// </summary>
	static ServerUser Me() { return server.Users.First(u => u.Id == RalrezoManager.GetInstance().user.id); }

	static void Run(int frames = 30) { Engine.RunFrames(frames); }

	[Fact]
	public void PaywallShowsPricesAndUnpaidBuyShowsError()
	{
		SubscriptionController paywall = Paywall();
		Assert.True(Shown<SubscriptionScreenPayMain>());
		Assert.Equal("monthly", paywall.payment.GetProductToBuy().InternalID);
		Assert.Equal("$4.99", paywall.payment.GetProductToBuy().formattedPrice);
		// No purchase was set to complete, so the store call fails and the flow ends on the error
		// screen.
		Screen<SubscriptionScreenPayMain>().ON_CLICK_PREMIUM();
		Run();
		Assert.Contains("purchaseProduct sub_monthly", GoogleIAB.StandIn_Calls);
		Assert.True(Shown<SubscriptionScreenError>());
		Assert.False(RalrezoManager.GetInstance().user.Subscribed);
		Assert.Empty(Receipts());
	}

	[Fact]
	public void PaidPurchaseBecomesSubscriptionThroughReceipts()
	{
		SubscriptionController paywall = Paywall();
		bool homesHeard = false;
		SubscriptionController.OnFinishSuccessful += () => homesHeard = true;
		GoogleIAB.StandIn_CompleteNextPurchase("GPA.1", "tok-1");
		// on a device whose culture writes a decimal comma, the price is still sent with a point
		CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		CultureInfo.CurrentCulture = comma;
		try
		{
			Screen<SubscriptionScreenPayMain>().ON_CLICK_PREMIUM();
			// Up to 300 frames for the receipt round trip, until the welcome screen shows and the
			// server marks the user a customer.
			Assert.True(Engine.RunUntil(() => Shown<SubscriptionScreenWelcome>() && Me().Customer, 300));
		}
		finally { CultureInfo.CurrentCulture = culture; }
		Assert.Contains("tok-1", Receipts().Single());
		// Requires a point between digits, such as "4.99", in the posted receipt.
		Assert.Matches("\"price\":\"\\d+\\.\\d+\"", Receipts().Single());
		Assert.True(Engine.RunUntil(() => RalrezoManager.GetInstance().user.Subscribed, 300));
		Screen<SubscriptionScreenWelcome>().ON_CLICK_SKIP();
		Assert.True(homesHeard);
	}

	[Fact]
	public void RefusedPaidReceiptIsKeptToSendAgain()
	{
		SubscriptionController paywall = Paywall(Config.Platform.Amazon);
		// The server now refuses receipts, so the paid purchase's receipt is posted but not
		// granted.
		server.AcceptReceipts = false;
		AmazonIapV2Impl.StandIn_CompleteNextPurchase("amz-1");
		Screen<SubscriptionScreenPayMain>().ON_CLICK_PREMIUM();
		Assert.True(Engine.RunUntil(() => Shown<SubscriptionScreenError>(), 300));
		Assert.Contains("amz-1", Receipts().Single());
		// The store was paid: the app counts the user subscribed while the receipt waits to be sent again; the server grants nothing.
		Assert.True(RalrezoManager.GetInstance().user.Subscribed);
		Assert.False(Me().Customer);
		Assert.Single(RalrezoIAP.GetInstance().pendingReceipts);
		// Switched back so the server accepts receipts again.
		server.AcceptReceipts = true;
	}

	[Fact]
	public void ErrorScreenRetryCancelFeedbackOfferAndThanks()
	{
		SubscriptionController paywall = Paywall();
		bool cancelled = false;
		SubscriptionController.OnFinishCancel += () => cancelled = true;
		Screen<SubscriptionScreenPayMain>().ON_CLICK_PREMIUM();
		Run();
		Screen<SubscriptionScreenError>().ON_CLICK_RETRY();
		Run();
		// One purchase call for the first tap and one for the retry.
		Assert.Equal(2, GoogleIAB.StandIn_Calls.Count(c => c.StartsWith("purchaseProduct")));
		Screen<SubscriptionScreenError>().ON_CLICK_CANCEL();
		// Rating 3 leads to the offer screen, which switches the product to buy to yearly.
		Screen<SubscriptionScreenFeedback>().ON_CLICK_FEEDBACK(3);
		Assert.True(Shown<SubscriptionScreenOffer>());
		Assert.Equal("yearly", paywall.payment.GetProductToBuy().InternalID);
		Screen<SubscriptionScreenOffer>().ON_CLICK_BUY();
		Run();
		Assert.Contains("purchaseProduct sub_yearly", GoogleIAB.StandIn_Calls);
		Screen<SubscriptionScreenError>().ON_CLICK_CANCEL();
		// Cancelling from the error screen hides the paywall's canvas.
		Assert.False(paywall.components.canvas.enabled);
		// Reuses the current kids' home instead of starting a new launch, then reopens the paywall
		// through the gate.
		Paywall(again: true);
		paywall.GoTo(SubscriptionScreen.Name.Feedback);
		// Rating 2 leads to the different-payment screen instead of the offer.
		Screen<SubscriptionScreenFeedback>().ON_CLICK_FEEDBACK(2);
		Assert.True(Shown<SubscriptionScreenDifferentPayment>());
		paywall.GoTo(SubscriptionScreen.Name.Thanks);
		Screen<SubscriptionScreenThanks>().ON_CLICK_OK();
		Assert.True(cancelled);
		Assert.False(RalrezoManager.GetInstance().user.Subscribed);
	}

	[Fact]
	public void RestorePromptShowsOnceAndFindsNothing()
	{
		// The build's old products: the kids' home's first start asks to restore them; the answer is kept for the next launches.
		string data = TestApp.NewDataPath();
		Home(Config.Platform.Google, data, "old_lessons");
		Assert.Equal("Bought before?", Screen<ConfirmScreen>().title.text);
		Screen<ConfirmScreen>().OnClick(true);
		Run();
		Assert.Null(WaitScreen.instance);
		Assert.Empty(RalrezoIAP.GetInstance().purchases);
		// Zero is also the default, so this passes whether the key is missing or was stored as 0.
		Assert.Equal(0, PlayerPrefs.GetInt(RalrezoIAP.PLAYERPREFS_KEY_OLD_PURCHASE, 0));
		Assert.False(RalrezoManager.GetInstance().user.Subscribed);
		Home(Config.Platform.Google, data, "old_lessons");
		Assert.Null(Screen<ConfirmScreen>());
	}

	// A returning user of cohort A with post-onboarding pending, from the start to the EID243 paywall, whose Unlimited plan opens the Stripe card form.
	static SubscriptionScreenStripe StripeForm()
	{
		// Started without the first scene, so the cohort and the post-onboarding flag are set
		// before the first scene loads.
		TestApp.StartReturningUser(loadFirstScene: false).Cohort = "A";
		server = Host.Server;
		receiptsBefore = server.Receipts.Count;
		PlayerPrefs.SetString("ShowPostOnboarding", "True");
		SceneManager.LoadScene(Host.FirstScene);
		Assert.True(TestApp.RunUntilScene("Onboarding"));
		Run(3);
		OnBoardingTriggers t = Screen<OnBoardingManager>().Triggers;
		// The triggers' order matters: the EID243 step, then its help, then the paywall starter's
		// buy.
		t.ON_CLICK_POB_243();
		t.ON_CLICK_POB_243_HELP();
		Screen<EID243_PaywallStarter>().ON_CLICK_BUY();
		SubscriptionScreenStripe form = Screen<SubscriptionScreenStripe>();
		Assert.False(form.errorPopup.activeSelf);
		return form;
	}

	// The form's four card fields: the given number and expiry month, next year, a cvc.
	static void Card(SubscriptionScreenStripe form, string number, string month = "12")
	{
		form.cardNumber.text = number;
		form.month.text = month;
		// Next year keeps the expiry in the future whenever the test runs.
		form.year.text = (DateTime.Now.Year + 1).ToString();
		form.cvc.text = "123";
	}

	/// <summary>
	/// True only while the popup text is active in the hierarchy and matches exactly.
	/// </summary>
	static bool Popup(SubscriptionScreenStripe form, string text) { return form.errorPopupText.gameObject.activeInHierarchy && form.errorPopupText.text == text; }

	[Fact]
	public void StripeFormShowsCardCheckErrors()
	{
		SubscriptionScreenStripe form = StripeForm();
		Card(form, "");
		// The card checks fail before any frame runs, so the popup shows at once.
		form.ON_CLICK_BUY();
		Assert.True(Popup(form, "Payment error (invalid_number)"));
		form.ON_CLICK_ERROR_POPUP_OK();
		Assert.False(form.errorPopup.activeSelf);
		// Month 13 passes the number check and fails on the month.
		Card(form, "4242 4242 4242 4242", "13");
		form.ON_CLICK_BUY();
		Assert.True(Popup(form, "Payment error (invalid_expiry_month)"));
	}

	[Fact]
	public void StripeCardErrorShowsMessageAndBuysNothing()
	{
		SubscriptionScreenStripe form = StripeForm();
		Card(form, "4242424242424242");
		form.ON_CLICK_BUY();
		// No Stripe purchase was set to complete, so the card is declined.
		Assert.True(Engine.RunUntil(() => Popup(form, "Payment error (card_declined)"), 300));
		Run();
		Assert.True(Shown<SubscriptionScreenStripe>());
		Assert.Empty(Receipts());
		Assert.False(RalrezoManager.GetInstance().user.Subscribed);
	}

	[Fact]
	public void StripeTokenPostsReceiptAndWelcomeShows()
	{
		SubscriptionScreenStripe form = StripeForm();
		StripeWrapper.StandIn_CompleteNextPurchase("tok_paid");
		Card(form, "4242424242424242");
		form.ON_CLICK_BUY();
		Assert.True(Engine.RunUntil(() => Shown<EID243_WelcomeScreen>() && Me().Customer, 300));
		Assert.Contains("tok_paid", Receipts().Single());
		Assert.Equal("stripe", Me().SubscriptionPlatform);
		Assert.Equal("plan_yearly", Me().SubscriptionProduct);
	}

	[Fact]
	public void GalrotroBuyOpensPartnerPageAndFailureReturnsToPaywall()
	{
		// Galrotro, a second way to pay on a Google build, when the config shows its button on the paywall.
		if (Host.Server == null) TestApp.Start(null, false);
		JsonNode galrotro = Host.Server.Config["features"]["galrotro"];
		galrotro["enabledGoogle"] = true;
		// The flag is read during the launch and turned off again even if the launch fails.
		try { Paywall(); } finally { galrotro["enabledGoogle"] = false; }
		Screen<SubscriptionScreenPayMain>().ON_CLICK_GALROTRO();
		Assert.Equal("4.99€", Screen<GalrotroSubscriptionComponents>().prices[0].text);
		Assert.Equal("4.99€/month", Screen<GalrotroSubscriptionComponents>().time_totals[0].text);
		Screen<SubscriptionScreenGalrotro>().ON_CLICK_BUY_OPTION(0);
		UniWebView view = null;
		// The lambda assigns view, so the found web view can be used after the wait.
		Assert.True(Engine.RunUntil(() => (view = Screen<UniWebView>()) != null && view.StandIn_Shown, 300));
		Assert.Contains("/partners/galrotro/page?id_store=galrotro_monthly", view.currentUrl);
		// Navigating to the partner's fail address closes the web view and returns to the Galrotro
		// paywall.
		view.StandIn_Navigate(server.Domain + "/partners/galrotro/fail?status=denied");
		Run(5);
		Assert.Null(Screen<UniWebView>());
		Assert.True(Shown<SubscriptionScreenGalrotro>());
		Assert.False(RalrezoManager.GetInstance().user.Subscribed);
	}

	// A subscription the server stand-in holds, made through /receipts.
	static void Subscribe(string platform)
	{
		bool done = false;
		RalrezoAPI api = RalrezoAPI.getInstance();
		// Stripe receipts take a token and plan; other platforms use a store receipt priced at
		// 4.99 with the platform name.
		JSON receipt = platform == "stripe" ? api.createReceiptForStripe("tok", "plan_monthly", "stripe_sub_monthly") : api.createReceipt(1, "tok", "order", "sub_monthly", 4.99, platform);
		// A refused send leaves done false, so the wait below fails.
		api.sendReceipt(receipt, (ok, txt, e) => done = ok);
		Assert.True(Engine.RunUntil(() => done, 300));
	}

	static MSScreen OpenManage()
	{
		ManageSubscriptionController.Open();
		Assert.True(Engine.RunUntil(() => ManageSubscriptionController.GetInstance().canvas.enabled, 300));
		return Screen<MSScreen>();
	}

	[Fact]
	public void ManageSubscriptionOpensOnStatusAndCancelsByPlatform()
	{
		Home();
		SubscriptionController paywall = SubscriptionController.GetInstance();
		((MySubscriptionBasic)OpenManage()).ON_CLICK_GO_PREMIUM();
		Run(2);
		// Going premium closes the manage-subscription controller and opens the paywall.
		Assert.Null(ManageSubscriptionController.GetInstance());
		Assert.True(paywall.components.canvas.enabled && Shown<SubscriptionScreenPayMain>());
		// Hidden before subscribing so the manage screens open on their own.
		paywall.Hide();
		Subscribe("stripe");
		((MySubscriptionPremium)OpenManage()).ON_CLICK_SEE_DETAILS();
		Screen<MySubscriptionPremiumDetails>().ON_CLICK_CANCEL();
		// Option 6 leads to the other-reason screen, where cancelling a Stripe subscription goes
		// through the server.
		Screen<MSScreenQuestionary>().ON_CLICK_OPTION(6);
		Screen<MSScreenQuestionary>().ON_CLICK_CONTINUE();
		Screen<MSScreenOther>().ON_CLICK_CANCEL();
		Assert.True(Engine.RunUntil(() => Shown<MSScreenCancellationSuccessStripe>(), 300));
		Assert.Equal("canceled", Me().SubscriptionStatus);
		ManageSubscriptionController.Close();
		Run(2);
		// Reopening after the cancellation opens on the cancellation-success screen.
		Assert.IsType<MSScreenCancellationSuccessPremium>(OpenManage());
	}

	[Fact]
	public void ManageSubscriptionCancelGoesToStoreStepsOrTicket()
	{
		Home();
		Subscribe("google");
		((MySubscriptionPremium)OpenManage()).ON_CLICK_SEE_DETAILS();
		Screen<MySubscriptionPremiumDetails>().ON_CLICK_CANCEL();
		Screen<MSScreenQuestionary>().ON_CLICK_CONTINUE();
		Screen<MSScreenOther>().ON_CLICK_CANCEL();
		// A Google subscription cannot be cancelled in the app, so the Google store steps are
		// shown.
		Assert.True(Shown<MSScreenStepsGoogle>());
		ManageSubscriptionController.Close();
		Run(2);
		Subscribe("galrotro");
		((MySubscriptionPremium)OpenManage()).ON_CLICK_SEE_DETAILS();
		Screen<MySubscriptionPremiumDetails>().ON_CLICK_CANCEL();
		Screen<MSScreenQuestionary>().ON_CLICK_CONTINUE();
		Screen<MSScreenOther>().ON_CLICK_CANCEL();
		// A Galrotro cancellation becomes a support ticket on the server, followed by a text
		// screen.
		Assert.True(Engine.RunUntil(() => server.Tickets.Count > 0 && Shown<TextScreen>(), 300));
		Assert.Contains("galrotro", server.Tickets.Last());
	}
}
