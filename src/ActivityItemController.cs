/*
 * Drives one pooled activity tile: Awake caches the tile's component holders and gives the actions
 * a back reference, Activate binds the activity from the pool's "Activity" parameter, and
 * Deactivate hides the tile and releases the activity. While bound, the tile listens to the
 * activity's OnDownload event and Update moves the progress bar during a download. The click
 * handlers run, favourite or download the activity and finish with RefreshUI, which recomputes
 * every visible state from the activity, the educators' home controller and the network. Activate
 * and Deactivate have to alternate so that RefreshUI is subscribed once per binding.
 */
using Belsadex.Bravetor.Analytics;
using UnityEngine;

/// <summary>
/// Pooled activity tile of the educators' home (prefab "Interface/Home/Activities/Activity"). The
/// pool hands it out with the "Activity" parameter; the tile shows the icon, type, favourite, gift
/// and download state, and runs, favourites or downloads its activity.
/// </summary>
public class ActivityItemController : IPooleableObject
{
    [HideInInspector]
    public ActivityItemComponents components;
    [HideInInspector]
    public ActivityItemActions actions;

    /// <summary>
    /// Null while the tile sits in the pool; RefreshUI returns early in that case.
    /// </summary>
    [HideInInspector]
    public ActivityInterface activity;

    /// <summary>
    /// Must run before the first Activate, which uses components.
    /// </summary>
    private void Awake()
    {
        components = GetComponent<ActivityItemComponents>();
        actions = GetComponent<ActivityItemActions>();
        actions.controller = this;
    }

    private void Update()
    {
        // The progress bar follows a running download.
        if (activity != null && activity.IsDownloading())
            components.loadingBar.fillAmount = activity.GetProgress();
    }

    public override void Activate(PoolMgr.ParamsObject paramsObj)
    {
        base.Activate(paramsObj);
        // Clears the previous binding's icon before the new one loads.
        components.lazyIcon.Clean();

        // A parameter of another type throws InvalidCastException here; a missing one throws at
        // the subscription below.
        activity = (ActivityInterface)paramsObj.GetParam("Activity");
        activity.OnDownload += RefreshUI;

        components.background.color = activity.ColorBackground;
        components.lazyIcon.Setup(activity.IconURL, components.icon);
        components.lazyIcon.Load();

        // Reverses what Deactivate set, making the tile visible and clickable again.
        components.canvasGroup.interactable = true;
        components.canvasGroup.blocksRaycasts = true;
        components.canvasGroup.alpha = 1f;

        // Updates the activity's download status first so RefreshUI reads current values.
        activity.UpdateDownloadStatus();
        RefreshUI();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        components.canvasGroup.interactable = false;
        components.canvasGroup.blocksRaycasts = false;
        components.canvasGroup.alpha = 0f;
        components.lazyIcon.Clean();

        // Guards a Deactivate that had no matching Activate.
        if (activity != null)
            activity.OnDownload -= RefreshUI;
        activity = null;
    }

    /// <summary>
    /// A playable activity starts; a locked one opens the paywall behind the parental gate.
    /// Coming-soon and disabled activities do nothing.
    /// </summary>
    public void Run()
    {
        if (activity.LockType == ActivityInterface.LockedType.COMING_SOON || activity.LockType == ActivityInterface.LockedType.NOT_ENABLED)
            return;

        EducatorsModeController home = UIMgr.GetInstance().GetController<EducatorsModeController>();
        if (home.IsActivityPlayable(activity))
        {
            activity.EnterActivity(false);
        }
        else
        {
            // The subscription context is reset first so values from an earlier paywall opening
            // don't carry over.
            Events.ResetContextParams(Events.Context.Subscription);
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "launcher");
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Feature, "activity");
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Activity, activity.ID);
            Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Partner, activity.Partner);
            SubscriptionController.GetInstance().Show(true, SubscriptionScreen.Name.PayMain);
        }
    }

    public void OnFavoriteClick()
    {
        EducatorsModeController home = UIMgr.GetInstance().GetController<EducatorsModeController>();
        // Toggles: removal goes by ID, while adding passes the tile itself.
        if (home.IsFavorite(activity.ID))
            home.RemoveFavorite(activity.ID);
        else
            home.AddFavorite(this);

        RefreshUI();
    }

    /// <summary>
    /// Starts the download when online and the activity is neither downloaded nor downloading.
    /// </summary>
    public void Download()
    {
        if (NetworkMgr.GetInstance().HasInternetConnection() && activity.IsDownloadable() && !activity.IsDownloaded(false) && !activity.IsDownloading())
        {
            activity.Download();
        }
        // Runs whether or not a download started, so the button and bar match the outcome.
        RefreshUI();
    }

    public void RefreshUI()
    {
        if (activity == null)
            return;

        EducatorsModeController home = UIMgr.GetInstance().GetController<EducatorsModeController>();
        // Without a home controller the heart shows as not favourite.
        bool favorite = home != null && home.IsFavorite(activity.ID);
        bool downloaded = activity.IsDownloaded(false);
        bool downloading = activity.IsDownloading();
        bool online = NetworkMgr.GetInstance().HasInternetConnection();

        components.favoriteFullIcon.gameObject.SetActive(favorite);
        components.giftGroup.alpha = activity.IsNew() ? 1f : 0f;

        // Matching is case-insensitive: "YouTube" gets the video icon and any unlisted type gets
        // the interactable icon.
        switch (activity.Type.ToLower())
        {
            case "video":
            case "youtube":
                components.statusImage.sprite = components.videoIcon;
                break;
            case "audiobook":
                components.statusImage.sprite = components.audiobookIcon;
                break;
            default:
                components.statusImage.sprite = components.interactableIcon;
                break;
        }

        components.spinnerDownloading.SetActive(downloading);
        // E.g. progress 0.4 while downloading fills 0.4; a finished download shows 1 and anything
        // else 0.
        components.loadingBar.fillAmount = downloading ? activity.GetProgress() : (downloaded ? 1f : 0f);

        bool canDownload = activity.IsDownloadable() && !downloaded && !downloading;
        // Blocking raycasts as well as fading means the hidden button can't be tapped.
        components.downloadButton.alpha = canDownload ? 1f : 0f;
        components.downloadButton.blocksRaycasts = canDownload;

        // The offline overlay covers tiles that can't be played without a connection, i.e. offline
        // and not downloaded.
        components.offlineOverlay.gameObject.SetActive(!online && !downloaded);
    }
}
