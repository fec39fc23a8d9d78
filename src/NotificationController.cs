/*
 * Decides when to show the push-notification permission popup and handles its three answers. On
 * iOS, TryShow shows it once after the tutorial if notifications are off. Otherwise a login
 * counter shows it every loginTimes-th call, until the user answers yes or no. Show and Hide
 * create and destroy one shared popup object and register Hide as a back handler. The Select
 * methods, reached through NotificationActions, report the answer and close the popup.
 */
using UnityEngine;
using static Belsadex.Bravetor.Analytics.Events;

public class NotificationController : MonoBehaviour
{
    private const string PLAYERPREF_NOTIFICATION_ON_INSTALL = "showPushNotificationOnInstall";
    private const string PLAYERPREF_SHOW_PUSH_NOTIFICATION = "showPushNotification";
    private const string PLAYERPREF_SHOW_COUNT = "showPushNotificationCount";

    public static NotificationController instance;
    /// <summary>
    /// Holds the instantiated popup; a non-null value means the popup already exists.
    /// </summary>
    public static GameObject gameObject;

    [HideInInspector]
    public NotificationComponents components;

    public static void Show()
    {
        // Sent before the existence check, so it is reported even when the popup is only
        // reactivated.
        Notification.SendPushEnter();
        if (gameObject != null)
        {
            gameObject.SetActive(true);
            return;
        }
        gameObject = ResourcesMgr.instance.LoadFromResources<GameObject>("UI/UI - Notification");
        gameObject = Instantiate(gameObject);
        AppController.AddBack(Hide);
        UIMgr.GetInstance().CurrentPopup = UIPopupName.Notification;
    }

    public static void Hide()
    {
        AppController.RemoveBack(Hide);

        if (gameObject != null)
        {
            Destroy(gameObject);
            gameObject = null;
        }
        UIMgr.GetInstance().ClosePopup();
    }

    public static void TryShow()
    {
        //ON INSTALL (ONLY IOS)
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The key is written before Show, so this path fires at most once for the stored
            // preferences. It returns before the login counter is touched.
            bool show = !PlayerPrefs.HasKey(PLAYERPREF_NOTIFICATION_ON_INSTALL);
            show = show && RalrezoManager.GetInstance().user.TutorialPassed;
            show = show && !NativeRemoteNotifications.AreEnabled();

            if (show)
            {
                PlayerPrefs.SetString(PLAYERPREF_NOTIFICATION_ON_INSTALL, "true");
                Show();
                return;
            }
        }

        //ON LOGIN
        if (PlayerPrefs.GetString(PLAYERPREF_SHOW_PUSH_NOTIFICATION) == "False")
        {
            return;
        }
        // For example, with loginTimes 3, counts 0, 3 and 6 show the popup.
        int showTimes = int.Parse(ConfigJSONReader.getFeature("pushNotifications").ToString("loginTimes"));
        int showCount = PlayerPrefs.GetInt(PLAYERPREF_SHOW_COUNT);

        if (showCount % showTimes == 0 && !NativeRemoteNotifications.AreEnabled())
        {
            Show();
        }
        // Incremented on every login path call, shown or not.
        PlayerPrefs.SetInt(PLAYERPREF_SHOW_COUNT, showCount + 1);
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void SelectYes()
    {
        Notification.SendPushResult("yes");
        PushNotificationsMgr.GetInstance().RegisterForPushNotifications();
        PlayerPrefs.SetString(PLAYERPREF_SHOW_PUSH_NOTIFICATION, "False");
        Hide();
    }

    public void SelectLater()
    {
        Notification.SendPushResult("later");
        Hide();
    }

    public void SelectNo()
    {
        Notification.SendPushResult("no");
        PlayerPrefs.SetString(PLAYERPREF_SHOW_PUSH_NOTIFICATION, "False");
        Hide();
    }
}
