using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Analytics;

public class LKLiveTeaserController : MonoBehaviour {

	#region Enums & Structs

	public enum ScreenName {
		None = 0,
		Teaser,
		LearnMore,
		Scheduling
	}

	public enum ScreenType {
		Fullscreen,
		Popup
	}

	[System.Serializable]
	public class Screen {
		public ScreenName name;
		public GameObject gameObject;
		public ScreenName backScreen;
		public GameObject fullscreenVariant = null;
		public GameObject popupVariant = null;
	}

	#endregion

	#region Constants

	private const string PREFAB_RESOURCE_PATH = "Experiments/EID244 & EID245/UI - Teaser LK Live";

	#endregion

	#region Inspector variables

	[Header("Scheduling")]
	public AcuitySchedulingWebview schedulingWebview;

	[Header("Video components")]
	public VideoController videoController;

	[Header("Screens")]
	public List<Screen> screens;
	public ScreenName firstScreen;

	#endregion

	#region Private variables

	/// <summary>
	/// Current visible screen.
	/// </summary>
	private Screen m_currentScreen;

	/// <summary>
	/// Current screen container type.
	/// </summary>
	private ScreenType m_screenType;

	/// <summary>
	/// Learn more video.
	/// </summary>
	private string m_learnMoreVideo;

	/// <summary>
	/// Schedule URL.
	/// </summary>
	private string m_schedulingURL;

	/// <summary>
	/// Determines wether the user has seen the learn more video or not.
	/// </summary>
	private bool videoShown = false;

	#endregion

	#region Singleton

	public static LKLiveTeaserController instance = null;

	/// <summary>
	/// Reuses the existing instance when one is alive, so calling Open twice re-runs Init on the
	/// same object instead of stacking a second copy.
	/// </summary>
	public static LKLiveTeaserController Open(ScreenType screenType) {

		// Instantiate if no intance
		if (instance == null) {
			LKLiveTeaserController prefab = Resources.Load<LKLiveTeaserController>(PREFAB_RESOURCE_PATH);
			instance = Instantiate<LKLiveTeaserController>(prefab);
		}

		instance.Init(screenType);

        UIMgr.GetInstance ().CurrentPopup = UIPopupName.LKLiveScheduling;
        Events.LKLiveScheduling.SendEnter ();

        return instance;
	}

	/// <summary>
	/// Static, so it acts on the shared instance; the exit event and ClosePopup are sent even when
	/// no instance exists.
	/// </summary>
	private static void Close() {
		// Destroy if there is an instance
		if (instance != null) {
			Destroy(instance.gameObject);
		}

		Events.LKLiveScheduling.SendExit ();
        UIMgr.GetInstance().ClosePopup();
	}

	void Awake() {
		UIMgr.GetInstance ().AddController<LKLiveTeaserController> (this);
		SubscribeEvents ();
    }

	/// <summary>
	/// Removing the back handler here keeps the app's back stack from calling GoBack on a destroyed
	/// object.
	/// </summary>
	void OnDestroy() {
		AppController.RemoveBack (GoBack);
		UnsubscribeEvents ();
		UIMgr.GetInstance ().RemoveController<LKLiveTeaserController> ();
    }

	#endregion

	#region Event handling

	public void ON_CLICK_BACK() {
		GoBack ();
    }

	public void ON_CLICK_LEARN_MORE() {
		GotoLearnMore ();
	}

	public void ON_CLICK_SCHEDULE() {
		GotoScheduling ();
	}

	public void ON_SCHEDULING_CLOSE() {
		schedulingWebview.Hide ();
	}

	public void ON_VIDEO_CLOSE() {
		videoController.Pause ();
		GoBack ();
	}

	#endregion

	#region Public 

	public void Setup(string learnMoreVideo, string schedulingURL) {
		m_learnMoreVideo = learnMoreVideo;
		m_schedulingURL = schedulingURL;
	}

	#endregion

	#region Private Setup

	/// <summary>
	/// Init the specified screenType.
	/// </summary>
	/// <param name="screenType">Screen type.</param>
	private void Init(ScreenType screenType) {
		m_screenType = screenType;
		// Hides every screen first so only the one chosen by GotoScreen ends up visible, even when
		// Open reuses an instance.
		Setup ();
		m_currentScreen = null;
		GotoScreen (firstScreen);
	}

	/// <summary>
	/// Setup.
	/// </summary>
	private void Setup() {
		// Hide all screens
		for (int i = 0; i < screens.Count; i++) {
			screens [i].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Subscribes to the events.
	/// </summary>
	private void SubscribeEvents() {
		schedulingWebview.OnClose += OnSchedulingClose;
		videoController.OnVideoEnded += OnVideoEnded;
	}

	/// <summary>
	/// Unsubscribes from the events.
	/// </summary>
	private void UnsubscribeEvents() {
		schedulingWebview.OnClose -= OnSchedulingClose;
		videoController.OnVideoEnded -= OnVideoEnded;
	}

	#endregion

	#region Private Handling

	/// <summary>
	/// Go to the back screen.
	/// </summary>
	private void GoBack() {
		// A backScreen of None closes the whole controller through GotoScreen.
		GotoScreen (m_currentScreen.backScreen);
	}

	/// <summary>
	/// Goes to learn more.
	/// </summary>
	private void GotoLearnMore() {
		GotoScreen (ScreenName.LearnMore);
		// Autoplay is set before SetVideo so the video starts as soon as it is assigned.
		videoController.autoplay = true;
		videoController.SetVideo (m_learnMoreVideo);
        Events.LKLiveScheduling.SendMoreInfo ();
    }

	/// <summary>
	/// Goes to scheduling.
	/// </summary>
	private void GotoScheduling() {
        GotoScreen (ScreenName.Scheduling);

		// Needs a logged-in user with a current child; no null check is made on either.
		User user = RalrezoManager.GetInstance().user;
		Child child = user.getCurrentChild ();

		// Replace works on the stored URL itself, so after the first call the placeholders are
		// gone and later calls reuse the already filled URL.
		m_schedulingURL = m_schedulingURL.Replace ("#EMAIL#", WWW.EscapeURL (user.email));
		m_schedulingURL = m_schedulingURL.Replace ("#CHILDNAME#", WWW.EscapeURL (child.name));

		schedulingWebview.Show (m_schedulingURL);

        // Reports whether the child got here by finishing the video (true) or by pressing the
        // schedule button.
        Events.LKLiveScheduling.SendTrial (videoShown);
    }

	/// <summary>
	/// Goes to screen identified by its screenName.
	/// </summary>
	/// <param name="screenName">Screen name.</param>
	private void GotoScreen(ScreenName screenName) {
		// If it is not the current screen
		if (m_currentScreen == null || m_currentScreen.name != screenName) {

			// Hide old one
			if (m_currentScreen != null) {
				m_currentScreen.gameObject.SetActive (false);
			}

			// Go to home
			if (screenName == ScreenName.None) {
				Close ();

			} else { // Show screen

				// Search for new screen game object
				Screen screen = screens.Find(obj => obj.name == screenName);

				// Show screen
				if (screen != null) {

					// Update back action
					AppController.RemoveBack (GoBack);
					AppController.AddBack (GoBack);

					// Configure fullscreen/popup variant
					if (screen.fullscreenVariant != null && screen.popupVariant != null) {
						if (m_screenType == ScreenType.Fullscreen) {
							screen.popupVariant.SetActive (false);
							screen.fullscreenVariant.SetActive (true);
						} else {
							screen.fullscreenVariant.SetActive (false);
							screen.popupVariant.SetActive (true);
						}
					}

					// Show screen
					screen.gameObject.SetActive (true);

					// Assign current screen
					m_currentScreen = screen;
				}
			}
		}
	}

	/// <summary>
	/// Raises the scheduling close event.
	/// </summary>
	private void OnSchedulingClose() {
		Close ();
	}

	/// <summary>
	/// Handles video completion.
	/// </summary>
	private void OnVideoEnded() {
		// Finishing the video moves straight on to booking and marks the trial event as coming
		// from the video.
		videoShown = true;
		GotoScheduling ();
	}

	#endregion

}
