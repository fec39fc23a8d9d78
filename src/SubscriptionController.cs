/*
 * Drives the subscription paywall as a single persistent instance that owns its screens, a payment
 * helper and a share helper. Create builds it hidden, wires the helpers and screens, and asks the
 * store for product info behind a wait screen. Show opens the paywall on a chosen screen and
 * listens for purchase results; Hide closes it and stops listening. Purchase results move the user
 * to a welcome, experiment or error screen, or are handed to an outside OnBuyFailed listener. Text
 * components register here so price texts can be refreshed when the chosen product changes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionController : MonoBehaviour
{
	public delegate void OnShowDelegate();
	public event OnShowDelegate OnShow;

	public delegate void OnHideDelegate();
	public event OnHideDelegate OnHide;

	public static event Action OnFinishCancel;
	public static event Action OnFinishSuccessful;
	public static event Action OnDestroy;

	public static event Action<RalrezoIAP.ErrorResult> OnBuyFailed;

	[Header("Scripts")]
	public SubscriptionComponents components;
	public SubscriptionPayment payment;
	public SubscriptionShare share;

	public List<SubscriptionScreen> screens = new List<SubscriptionScreen>();
	/// <summary>
	/// Looked up by GoTo and GetScreen; a name missing from it resolves to no screen.
	/// </summary>
	public Dictionary<SubscriptionScreen.Name, SubscriptionScreen> screensDict = new Dictionary<SubscriptionScreen.Name, SubscriptionScreen>();

	private static SubscriptionController m_instance;
	private SubscriptionScreen m_previousScreen;
	private SubscriptionScreen m_actualScreen;
	private List<SubscriptionLocalization> m_productLocalizationComponents;
	private List<SubscriptionOfferLocalization> m_offerLocalizationComponents;
    public bool showParentalControl = false;

    public static SubscriptionController GetInstance()
	{

		return m_instance;
	}

	/// <summary>
	/// Any existing instance is destroyed first, so at most one controller lives at a time.
	/// </summary>
	public static void Create()
	{
		if (m_instance != null)
		{
			m_instance.Destroy();
		}

		GameObject element = ResourcesMgr.instance.LoadFromResources<GameObject>("Interface/Subscription/Subscription");
		SubscriptionController controller = element.GetComponent<SubscriptionController>();
		// The canvas is turned off before instantiating so the copy starts hidden until Show or a
		// successful price refresh turns it on.
		controller.components.canvas.enabled = false;

		m_instance = Instantiate(controller);
        m_instance.gameObject.AddComponent<GalrotroWebView>();
        m_instance.Setup();
		// Kept across scene loads; only Destroy removes it.
		DontDestroyOnLoad(m_instance);
	}

	/// <summary>
	/// Helpers get their controller reference first, since payment code calls back into it when
	/// refreshing texts.
	/// </summary>
	private void Setup()
	{
		share.controller = this;
		payment.controller = this;
		m_productLocalizationComponents = new List<SubscriptionLocalization>();
		m_offerLocalizationComponents = new List<SubscriptionOfferLocalization>();
		SubscribeEvents();
		SetupScreens();
		SetupGalrotro();
		payment.Setup();
		RefreshProducts();
	}

	private void SetupScreens()
	{
		for(int i=0; i < screens.Count; ++i)
		{
			SubscriptionScreen screen = screens[i];
			screen.Setup(this);
			screen.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The wait screen stays up until OnPricesRefreshed hides it.
	/// </summary>
	private void RefreshProducts()
	{
		WaitScreen.Show();
		RalrezoIAP.GetInstance().RefreshProductsInfo();
	}

	/// <summary>
	/// On Galrotro the wait screen opened by RefreshProducts is dropped at once and the Galrotro
	/// screen is shown instead.
	/// </summary>
	private void SetupGalrotro()
	{
		if (Config.platform == Config.Platform.Galrotro)
		{
			WaitScreen.Hide();
			GoTo(SubscriptionScreen.Name.Galrotro);
		}
	}

	/// <summary>
	/// Clears the static instance only if it still points here, so destroying an old controller
	/// does not drop a newer one.
	/// </summary>
	public void Destroy()
	{
		if(m_instance == this)
		{
			m_instance = null;
		}

		if (OnDestroy != null)
		{
			OnDestroy();
		}

		UnsubscribeEvents();
		Destroy(gameObject);
	}
	
	private void SubscribeEvents()
    {
		RalrezoIAP.GetInstance().OnRequestProductsEvent += OnPricesRefreshed;
	}

	/// <summary>
	/// Removes both store handlers; OnBuyTry is normally removed by Hide, and removing it again is
	/// harmless.
	/// </summary>
	private void UnsubscribeEvents()
    {
		RalrezoIAP.GetInstance().OnRequestProductsEvent -= OnPricesRefreshed;
		RalrezoIAP.GetInstance().OnBuyTryEvent -= OnBuyTry;
	}

	/// <summary>
	/// Each Show adds one OnBuyTry handler and each Hide removes one, so the two calls should stay
	/// paired. productId, when given and known to the store, forces that product as the one to buy.
	/// </summary>
	public void Show(bool parentalControl, SubscriptionScreen.Name screenName = SubscriptionScreen.Name.PayMain, string productId = null)
	{
		RalrezoIAP.GetInstance().OnBuyTryEvent += OnBuyTry;
		UIMgr.GetInstance().CurrentPopup = UIPopupName.Premium;

		payment.Setup(productId);
		UXCamMgr.GetInstance().EnableSensitiveMode();
		GoTo(screenName);
		showParentalControl = parentalControl;

		components.canvas.enabled = true;

		if (OnShow != null)
		{
			OnShow();
		}

		Belsadex.Bravetor.Analytics.Events.Subscription.SendSubscriptionEnter();

		RefreshProducts();
	}

	public void Hide()
	{
		components.canvas.enabled = false;
		UIMgr.GetInstance().ClosePopup();
		Belsadex.Bravetor.Analytics.Events.Subscription.SendSubscriptionExit();
		UXCamMgr.GetInstance().DisableSensitiveMode();

		if (OnHide != null)
		{
			OnHide();
		}

		RalrezoIAP.GetInstance().OnBuyTryEvent -= OnBuyTry;
	}

	/// <summary>
	/// Returns null when the name has no screen.
	/// </summary>
	public SubscriptionScreen GetScreen(SubscriptionScreen.Name screenName)
	{
		SubscriptionScreen screen = null;
		screensDict.TryGetValue(screenName, out screen);
		return screen;
	}

	/// <summary>
	/// The current screen becomes the previous one even when the target is unknown; in that case no
	/// screen is left showing.
	/// </summary>
	public void GoTo(SubscriptionScreen.Name screenName)
	{
		m_previousScreen = m_actualScreen;
		HideCurrentScreen();

		if (screensDict.TryGetValue(screenName, out m_actualScreen))
		{
			m_actualScreen.Show();
		}
	}

	public SubscriptionScreen GetPreviousScreen()
	{
		return m_previousScreen;
	}

	public void HideCurrentScreen()
	{
		if (m_actualScreen != null)
		{
			m_actualScreen.Hide();
		}
	}

	public void CallOnFinishCancel()
	{
		if (OnFinishCancel != null)
		{
			OnFinishCancel();
		}
	}

	/// <summary>
	/// Hides the paywall before telling listeners, so they see it already closed.
	/// </summary>
	public void CallOnFinishSubscription()
	{
		Hide();

		if (OnFinishSuccessful != null)
		{
			OnFinishSuccessful();
		}
	}

	/// <summary>
	/// On failure or no connection the app is marked offline and the offline screen is shown; its
	/// callback retries the refresh whatever value it is given.
	/// </summary>
	private void OnPricesRefreshed(bool success)
	{
		WaitScreen.Hide();

		if (NetworkMgr.GetInstance().HasInternetConnection() && success)
		{
			payment.RefreshProducts();
			components.canvas.enabled = true;
		}
		else
		{
			NetworkMgr.GetInstance().SetInternetConnection(false);

            OfflineModeController.GetInstance().Show(online =>
            {
                RefreshProducts();
            });
		}
	}

	public void Buy()
	{
		Buy(RalrezoIAP.GetInstance().GetDefaultPlatform());
	}

	public void Buy(ProductPlatform productPlatform)
	{
		// In the editor the store check is bypassed so purchases can be tried.
		bool canMakePayment = RalrezoIAP.GetInstance().CanMakePayments() || Application.isEditor;

		if (canMakePayment)
		{
			Belsadex.Bravetor.Analytics.Events.Subscription.SendPurchaseClick();
            // With parental control on, the purchase starts only if the parental check succeeds
            // and there is a connection; without a connection nothing happens in either path.
            if (showParentalControl)
			{
                ParentalControl.Create((bool success, object[] parameters) =>
                {
					Belsadex.Bravetor.Analytics.Events.Subscription.SendSubscriptionParentalControl(success.ToString ());

					if (success && NetworkMgr.GetInstance().HasInternetConnection())
					{
						WaitScreen.Show();
						// The product is read at the time of the purchase, after the parental
						// check, so it reflects any change made meanwhile.
						RalrezoIAP.GetInstance().Buy(payment.GetProductToBuy().InternalID, productPlatform);
					}
				});
			}
			else
			{
				if (NetworkMgr.GetInstance().HasInternetConnection())
				{
					WaitScreen.Show();
					RalrezoIAP.GetInstance().Buy(payment.GetProductToBuy().InternalID, productPlatform);
				}
			}
		}
	}

	/// <summary>
	/// A cancel in experiment EID243 during onboarding goes to its welcome screen; otherwise a
	/// subscriber to OnBuyFailed takes over and the built-in error screen is skipped.
	/// </summary>
	private void OnBuyTry(RalrezoIAP.PurchaseStatus status, RalrezoIAP.ErrorResult error)
	{
		// The wait screen opened in Buy is closed for every outcome.
		WaitScreen.Hide();

		if(status == RalrezoIAP.PurchaseStatus.Success)
		{
			OnBuyOK();
		}
		else
		{
			if (status == RalrezoIAP.PurchaseStatus.Cancelled && ExperimentMgr.GetInstance().inExperiment("EID243") && AppController.GetInstance().appScreen == AppScreen.OnBoarding)
            {
				GoTo(SubscriptionScreen.Name.EID243_Welcome);
			}
			else if(OnBuyFailed != null)
			{
				OnBuyFailed(error);
			}
			else
			{
				OnBuyFail();
			}
		}
	}

	private void OnBuyOK()
	{
		// The user refresh runs in the background; navigation below does not wait for it.
		RalrezoAPI.getInstance().GetCurrentUser((success, txt, errors) =>
		{
			if (success)
			{
				User user = RalrezoManager.GetInstance().user;
				user.Subscribed = true;
				DebugSystem.Log("Current User Refreshed");
			}
			else
			{
				DebugSystem.LogError("MultiProfile Error", "Can't refresh user info");
			}
		});

		// Stops the post-onboarding paywall from being offered again after a purchase.
		PlayerPrefs.SetString("ShowPostOnboarding", "False");
		Belsadex.Bravetor.Analytics.Events.Subscription.SendSubscriptionPurchaseOK();

		if (ExperimentMgr.GetInstance().inExperiment("EID243") && AppController.GetInstance().appScreen == AppScreen.OnBoarding)
		{
			GoTo(SubscriptionScreen.Name.EID243_Welcome);
		}
		else
		{
			GoTo(SubscriptionScreen.Name.Welcome);
		}
	}

	private void OnBuyFail()
	{
		Belsadex.Bravetor.Analytics.Events.Subscription.SendErrorEnter();
		GoTo(SubscriptionScreen.Name.Error);
	}

	/// <summary>
	/// Each registered text component rebuilds its text from the current product to buy.
	/// </summary>
	public void RefreshProductLocalizationComponents()
	{
		for(int i = 0; i < m_productLocalizationComponents.Count; ++i)
		{
			m_productLocalizationComponents[i].Localize();
		}
	}

	public void RefreshOfferLocalizationComponents()
	{
		for(int i = 0; i < m_offerLocalizationComponents.Count; ++i)
		{
			m_offerLocalizationComponents[i].Localize();
		}
	}

	public void AddProductLocalizationComponent(SubscriptionLocalization component)
	{
		m_productLocalizationComponents.Add(component);
	}

	public void AddOfferLocalizationComponent(SubscriptionOfferLocalization component)
	{
		m_offerLocalizationComponents.Add(component);
	}

	/// <summary>
	/// The Contains check makes removing an unregistered component a no-op.
	/// </summary>
	public void RemoveProductLocalizationComponent(SubscriptionLocalization component)
	{
		if(m_productLocalizationComponents.Contains(component))
		{
			m_productLocalizationComponents.Remove(component);
		}
	}

	public void RemoveOfferLocalizationComponent(SubscriptionOfferLocalization component)
	{
		if(m_offerLocalizationComponents.Contains(component))
		{
			m_offerLocalizationComponents.Remove(component);
		}
	}
}
