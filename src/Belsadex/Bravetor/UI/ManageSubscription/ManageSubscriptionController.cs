/*
 * Runs the subscription-management UI as a single prefab instance driven through static calls.
 * Open replaces any existing instance and keeps the new copy hidden behind a wait screen while it
 * asks the API for the current user. The callback OnUserRefreshed then builds the screens, shows a
 * first screen chosen from the user's customer status and raises OnOpen. GoTo pushes the current
 * screen onto a history stack and the GoToPrevious overloads pop it; popping an empty history
 * closes everything through Close, which also unregisters the back-button handler.
 */
using Belsadex.Bravetor.Analytics;
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.UI.ManageSubscription
{
	public class ManageSubscriptionController : MonoBehaviour
	{
		public delegate void OnOpenDelegate();

		public delegate void OnCloseDelegate();

		/// <summary>
		/// Customer status values matched in CalculateFirstScreen; the switch compares them with
		/// exact, case-sensitive string equality.
		/// </summary>
		private const string CUSTOMER_STATUS_BASIC = "basic";

		private const string CUSTOMER_STATUS_PENDING = "pending";

		private const string CUSTOMER_STATUS_TRIAL = "trial";

		private const string CUSTOMER_STATUS_ACTIVE = "active";

		private const string CUSTOMER_STATUS_CANCELED = "canceled";

		private const string CUSTOMER_STATUS_UNPAID = "unpaid";

		private const string PREFAB_RESOURCE_PATH = "UI/UI - Manage Subscription";

		/// <summary>
		/// The one live controller; Open replaces it, and Destroy clears it only when the destroyed
		/// object is this same instance.
		/// </summary>
		private static ManageSubscriptionController m_instance;

		public Canvas canvas;

		public List<MSScreen> screens = new List<MSScreen>();

		/// <summary>
		/// Lookup table used by GoTo, GoToPrevious and GetScreen; an absent name yields null rather
		/// than an exception.
		/// </summary>
		public Dictionary<MSScreen.Name, MSScreen> screensDict = new Dictionary<MSScreen.Name, MSScreen>();

		private MSScreen m_actualScreen;

		/// <summary>
		/// History of screens left by GoTo, most recent on top; it is created in Setup, so
		/// navigation before Setup has no stack to use.
		/// </summary>
		private Stack<MSScreen> m_previousScreens;

		public static event ManageSubscriptionController.OnOpenDelegate OnOpen;

		public static event ManageSubscriptionController.OnCloseDelegate OnClose;

		public static ManageSubscriptionController GetInstance()
		{
			return ManageSubscriptionController.m_instance;
		}

		public static void Open()
		{
			if (ManageSubscriptionController.m_instance != null)
			{
				ManageSubscriptionController.m_instance.Destroy();
			}
			GameObject gameObject = ResourcesMgr.instance.LoadFromResources<GameObject>("UI/UI - Manage Subscription");
			ManageSubscriptionController component = gameObject.GetComponent<ManageSubscriptionController>();
			ManageSubscriptionController.m_instance = UnityEngine.Object.Instantiate<ManageSubscriptionController>(component);
			ManageSubscriptionController.m_instance.canvas.enabled = false;
			WaitScreen.Show(0.3f);
			RalrezoAPI.getInstance().GetCurrentUser(new onResultRequest(ManageSubscriptionController.OnUserRefreshed));
			UnityEngine.Object.DontDestroyOnLoad(ManageSubscriptionController.m_instance);
		}

		public static void BackButton()
		{
			if (ManageSubscriptionController.m_instance != null)
			{
				ManageSubscriptionController.m_instance.GoToPrevious();
			}
		}

		/// <summary>
		/// Proceeds whatever the request result; Setup and the first-screen choice read the user
		/// already held by RalrezoManager, not the response string. Setup must run before Show
		/// because it creates the history stack and wires the screens.
		/// </summary>
		private static void OnUserRefreshed(bool success, string response, int[] mcodes)
		{
			ManageSubscriptionController.m_instance.canvas.enabled = true;
			WaitScreen.Hide(false);
			ManageSubscriptionController.m_instance.Setup();
			ManageSubscriptionController.m_instance.Show();
			if (ManageSubscriptionController.OnOpen != null)
			{
				ManageSubscriptionController.OnOpen();
			}
			ManageSubscriptionController.m_instance.SendEnterEvent();
		}

		/// <summary>
		/// With no instance open, OnClose and the exit event are skipped, but the back handler is
		/// still removed from AppController.
		/// </summary>
		public static void Close()
		{
			if (ManageSubscriptionController.m_instance != null)
			{
				if (ManageSubscriptionController.OnClose != null)
				{
					ManageSubscriptionController.OnClose();
				}
				ManageSubscriptionController.m_instance.SendExitEvent();
				ManageSubscriptionController.m_instance.Destroy();
			}
			AppController.RemoveBack(new AppController.functionToExit(ManageSubscriptionController.BackButton));
		}

		private void Setup()
		{
			this.m_previousScreens = new Stack<MSScreen>();
			AppController.AddBack(new AppController.functionToExit(ManageSubscriptionController.BackButton));
			this.SetupEventContext();
			this.SubscribeEvents();
			this.SetupScreens();
		}

		private void SetupScreens()
		{
			for (int i = 0; i < this.screens.Count; i++)
			{
				MSScreen mSScreen = this.screens[i];
				mSScreen.Setup(this);
				mSScreen.gameObject.SetActive(false);
			}
		}

		private void SetupEventContext()
		{
			User user = RalrezoManager.GetInstance().user;
			Events.SetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Source, "parents");
			Events.SetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Subscription_Status, user.CustomerStatus);
			Events.SetContextParam(Events.Context.ManagementSubscription, Events.Parameter.Platform, user.SubscriptionPlatform);
		}

		public void Show()
		{
			MSScreen.Name screenName = this.CalculateFirstScreen();
			this.GoTo(screenName);
		}

		/// <summary>
		/// The identity check keeps an older instance that is being torn down from clearing a newer
		/// m_instance.
		/// </summary>
		private void Destroy()
		{
			if (ManageSubscriptionController.m_instance == this)
			{
				ManageSubscriptionController.m_instance = null;
			}
			this.UnsubscribeEvents();
			UnityEngine.Object.Destroy(base.gameObject);
		}

		private void SubscribeEvents()
		{
		}

		private void UnsubscribeEvents()
		{
		}

		private void SendEnterEvent()
		{
			Events.SendManageSubscriptionEnter();
		}

		private void SendExitEvent()
		{
			Events.SendManageSubscriptionExit();
		}

		public MSScreen GetScreen(MSScreen.Name screenName)
		{
			MSScreen result = null;
			this.screensDict.TryGetValue(screenName, out result);
			return result;
		}

		/// <summary>
		/// A null current screen is not pushed. If screenName has no entry, TryGetValue sets
		/// m_actualScreen to null, nothing is shown, and the next GoTo pushes nothing.
		/// </summary>
		public void GoTo(MSScreen.Name screenName)
		{
			if (this.m_actualScreen != null)
			{
				this.m_previousScreens.Push(this.m_actualScreen);
			}
			this.HideCurrentScreen();
			if (this.screensDict.TryGetValue(screenName, out this.m_actualScreen))
			{
				this.m_actualScreen.Show();
			}
		}

		/// <summary>
		/// Pops one level and reports the move from the current category to the popped one; with
		/// empty history the whole UI closes, so back on the first screen exits.
		/// </summary>
		public void GoToPrevious()
		{
			if (this.m_previousScreens.Count > 0)
			{
				MSScreen mSScreen = this.m_previousScreens.Pop();
				this.HideCurrentScreen();
				Events.ManagementSubscription.SendManageSubscriptionBack(this.m_actualScreen.CategoryName.ToString(), mSScreen.CategoryName.ToString());
				this.m_actualScreen = mSScreen;
				this.m_actualScreen.Show();
			}
			else
			{
				ManageSubscriptionController.Close();
			}
		}

		/// <summary>
		/// Unwinds history down to screenName, dropping it and every entry above it. Example:
		/// history A,B,C with C on top, current D, target B: pops C, then B, leaving A and showing
		/// B. A target that is not in history leaves the stack as is and is still shown.
		/// </summary>
		public void GoToPrevious(MSScreen.Name screenName)
		{
			MSScreen actualScreen = this.m_actualScreen;
			this.HideCurrentScreen();
			if (this.screensDict.TryGetValue(screenName, out this.m_actualScreen) && this.m_previousScreens.Contains(this.m_actualScreen))
			{
				bool reachedTarget = false;
				while (!reachedTarget && this.m_previousScreens.Count > 0)
				{
					reachedTarget = (this.m_actualScreen == this.m_previousScreens.Pop());
				}
			}
			Events.ManagementSubscription.SendManageSubscriptionBack(actualScreen.CategoryName.ToString(), this.m_actualScreen.CategoryName.ToString());
			this.m_actualScreen.Show();
		}

		/// <summary>
		/// Stack.Peek throws InvalidOperationException when history is empty.
		/// </summary>
		public MSScreen GetPreviousScreen()
		{
			return this.m_previousScreens.Peek();
		}

		public void HideCurrentScreen()
		{
			if (this.m_actualScreen != null)
			{
				this.m_actualScreen.Hide();
			}
		}

		/// <summary>
		/// Maps status to the first screen; unknown statuses keep the MySubscriptionBasic default.
		/// Subscribed false overrides any status, so "canceled" with Subscribed false still opens
		/// MySubscriptionBasic.
		/// </summary>
		private MSScreen.Name CalculateFirstScreen()
		{
			MSScreen.Name result = MSScreen.Name.MySubscriptionBasic;
			User user = RalrezoManager.GetInstance().user;
			switch (user.CustomerStatus)
			{
			case CUSTOMER_STATUS_BASIC:
			case CUSTOMER_STATUS_PENDING:
				result = MSScreen.Name.MySubscriptionBasic;
				break;
			case CUSTOMER_STATUS_UNPAID:
				result = MSScreen.Name.CancellationSuccessTrial;
				break;
			case CUSTOMER_STATUS_CANCELED:
				result = MSScreen.Name.CancellationSuccessPremium;
				break;
			case CUSTOMER_STATUS_TRIAL:
				result = MSScreen.Name.MySubscriptionTrial;
				break;
			case CUSTOMER_STATUS_ACTIVE:
				result = MSScreen.Name.MySubscriptionPremium;
				break;
			}
			if (!user.Subscribed)
			{
				result = MSScreen.Name.MySubscriptionBasic;
			}
			return result;
		}
	}
}
