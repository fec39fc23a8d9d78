/*
 * Shows a popup when there is no internet connection and the user is subscribed, which is what
 * ShouldShow checks. Open instantiates the prefab once into the static gameObject and registers
 * Close as a back handler. Close destroys it. OnDestroy unregisters the back handler and closes
 * the popup in UIMgr, so that cleanup runs whenever this component is destroyed.
 */
using static Belsadex.Bravetor.Analytics.Events;
using UnityEngine;

public class OfflinePopupController : MonoBehaviour
{
    private const string RESOURCE_PREFAB_POPUP = "UI/UI - Offline Popup";

    public static OfflinePopupController instance;
    /// <summary>
    /// new hides the inherited gameObject property with a static field holding the one popup
    /// instance.
    /// </summary>
    public static new GameObject gameObject;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public static void Open()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(true);
            return;
        }
        // The loaded prefab is replaced by its instance, so the field never keeps the prefab
        // asset.
        gameObject = ResourcesMgr.instance.LoadFromResources<GameObject>(RESOURCE_PREFAB_POPUP);
        gameObject = Instantiate(gameObject);
        AppController.AddBack(Close);
        Offline.SendOfflineEnter();
        UIMgr.GetInstance().CurrentPopup = UIPopupName.Offline;
    }

    public static void Close()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
            gameObject = null;
        }
    }

    public static bool ShouldShow()
    {
        return !NetworkMgr.GetInstance().HasInternetConnection() && RalrezoManager.GetInstance().user.Subscribed;
    }

    public void ON_CLICK()
    {
        Close();
    }

    private void OnDestroy()
    {
        AppController.RemoveBack(Close);
        UIMgr.GetInstance().ClosePopup();
    }
}
