/*
 * Disk manager screen that lists downloaded and downloading activities by category and deletes
 * them. Static Open loads the DiskManagement scene additively, registers Close as the back handler
 * and raises OnCreate; Close reverses these steps and raises OnDestroy. On Start, Init hides the
 * parents screen, collects activities from every topic, builds a row for each one that qualifies
 * and refreshes the empty states. Deleting one item or all of them goes through a single
 * confirmation dialog, whose result is passed to a stored callback. DeleteItem keeps the items
 * list and the three category lists in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Belsadex.Bravetor.Analytics.Events;
using Belsadex.Bravetor.Core.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DiskMgrController : MonoBehaviour
{
    #region Enums

    /// <summary>
    /// Selects which dialog section OpenDialog shows and how CloseDialog treats the result.
    /// </summary>
    public enum DialogType { DELETE_ITEM, CANCEL_ITEM, DELETE_ALL }

    #endregion


    // Events
    public delegate void OnCreateDelegate();
    public delegate void OnDestroyDelegate();

    /// <summary>
    /// Raised by Open after the scene load is requested, for other code to listen to.
    /// </summary>
    public static event OnCreateDelegate OnCreate;
    public static event OnDestroyDelegate OnDestroy;

    #region Attributes
    
    [Header("Scripts")]
    public DiskMgrComponents components;
    public DiskMgrActions actions;

    /// <summary>
    /// Every activity from all topics, refilled when the screen starts.
    /// </summary>
    private List<ActivityInterface> activities = new List<ActivityInterface>();
    /// <summary>
    /// Only activities that got a row in CreateItem; DeleteAllContent acts on this list.
    /// </summary>
    private List<ActivityInterface> downloadedActivities = new List<ActivityInterface>();

    /// <summary>
    /// Every row across all categories; it drives the empty state and the delete-all button.
    /// </summary>
    private List<DiskItemController> items = new List<DiskItemController>();

    private Coroutine deleteAllContent_transition;

    /// <summary>
    /// The row the open dialog refers to, or null for delete-all; replaced each time OpenDialog
    /// runs.
    /// </summary>
    private DiskItemController selectedItem;
    private Action<bool> dialogCallback;
    /// <summary>
    /// Static so that Close, which is also static, can report the same source that Open received.
    /// </summary>
    private static string eventSource;
    #endregion


    #region Main

    public static void Open(string eventSource)
    {
        // Close is the back action while the screen is open, and Close removes it again.
        AppController.AddBack(new AppController.functionToExit(Close));
        DiskMgrController.eventSource = eventSource;
        // The load is additive, so the scene underneath stays loaded; this controller's Awake and
        // Start run when the new scene finishes loading.
        SceneManager.LoadScene("DiskManagement", LoadSceneMode.Additive);
        DiskManagement.SendDiskManagementEnter(eventSource);

        // Fires right away, before the loaded scene's objects have started.
        if(OnCreate != null)
        {
            OnCreate();
        }
    }

    public static void Close()
    {
        AppController.RemoveBack(new AppController.functionToExit(Close));

        // Enable parents render
        ForParentsController forParents = UIMgr.GetInstance().GetController<ForParentsController>();
        if (forParents != null)
        {
            forParents.view.EnableRender();
        }

        // Play sound
        AudioEngine.Sound("ForParents/Button", "Button").SetFormat(AudioFormat.aif).Play();

		AppController.RemoveBack(new AppController.functionToExit(Close));
        DiskManagement.SendDiskManagementExit(eventSource);
        // Unloading the scene destroys this controller and its rows along with it.
        SceneManager.UnloadScene("DiskManagement");

        if(OnDestroy != null)
        {
            OnDestroy();
        }
    }

    private void Awake()
    {
        Setup();
    }

    private void Start()
    {
        Init();
    }

    private void Setup()
    {
        // Links the action script so that button events reach this instance.
        actions.controller = this;
    }

    private void Init()
    {
        // Disable parents render
        ForParentsController forParents = UIMgr.GetInstance().GetController<ForParentsController>();
        if(forParents != null)
        {
            // The parents screen stops rendering behind this screen until Close runs.
            forParents.view.DisableRender();
        }


        // Disable dialog
        components.dialog.canvasGroup.gameObject.SetActive(false);


        // Reset and get all activities
        Reset();
        activities.AddRange(GetAllActivities());
        // Status is refreshed before CreateItem reads IsDownloading and IsDownloaded.
        UpdateActivitiesDownloadStatus(activities);

        // Create items from downloaded activities
        for(int i = 0; i < activities.Count; i++)
        {
            CreateItem(activities[i]);
        }

        // Refresh Screen
        RefreshUI();
    }

    public void DeleteAllContent()
    {
        // Delete-all passes no item, so selectedItem is null and the DeleteItem call inside
        // CloseDialog does nothing.
        OpenDialog(DialogType.DELETE_ALL, delegate (bool result)
        {
            if (result == true)
            {
                // Delete data
                for (int i = 0; i < downloadedActivities.Count; i++)
                {
                    // A download in progress is cancelled and marked TO_DOWNLOAD instead of
                    // deleted; any other activity has its batch deleted only when CanDelete and
                    // IsDownloadable both hold.
                    if (downloadedActivities[i].IsDownloading())
                    {
                        downloadedActivities[i].CancelDownload();
                        downloadedActivities[i].downloadStatus = ActivityInterface.DownloadStatus.TO_DOWNLOAD;
                    }
                    else if (downloadedActivities[i].CanDelete() && downloadedActivities[i].IsDownloadable())
                    {
                        downloadedActivities[i].GetBatchAll().Delete();
                    }
                }

                // A new run replaces a transition that is still running.
                if(deleteAllContent_transition != null)
                {
                    StopCoroutine(deleteAllContent_transition);
                }

                deleteAllContent_transition = StartCoroutine(DeleteAllContent_Transition());
            }
        });
    }

    IEnumerator DeleteAllContent_Transition()
    {
        // Delete all items
        int i = items.Count - 1;
        while (i >= 0)
        {
            // Kill fades each row for 0.5 s before destroying it, which ends within the 1 s wait
            // below.
            items[i].Kill(true);
            DeleteItem(items[i]);
            i--;
        }

        // Clear all lists
        items.Clear();
        // These category lists are normally already empty after DeleteItem; clearing them again
        // resets them regardless.
        components.itemCategories.games.items.Clear();
        components.itemCategories.videos.items.Clear();
        components.itemCategories.playlists.items.Clear();

        // Wait
        yield return new WaitForSeconds(1f);

        // Refresh ui
        RefreshUI();
    }

    #endregion


    #region Utils

    public void OpenDialog(DialogType type, Action<bool> callback, DiskItemController item = null)
    {
        // Save values
        this.selectedItem = item;
        // Overwrites any earlier callback, so only the latest dialog gets an answer.
        this.dialogCallback = callback;

        // Check if requires icon
        if(item != null)
        {
            // The row's current icon sprite is shown in both the delete and the cancel layouts.
            components.dialog.iconForDelete.sprite = item.components.icon.sprite;
            components.dialog.iconForCancel.sprite = item.components.icon.sprite;
        }

        // Configure depending on type
        components.dialog.caseDeleteItem.SetActive(type == DialogType.DELETE_ITEM);
        components.dialog.caseDeleteAll.SetActive(type == DialogType.DELETE_ALL);
        components.dialog.caseCancelItem.SetActive(type == DialogType.CANCEL_ITEM);

        CanvasGroup dialogCG = components.dialog.canvasGroup;
        dialogCG.gameObject.SetActive(true);
        dialogCG.alpha = 0f;
        // The dialog starts from alpha 0 and fades in over 0.25 s, even if it was already visible.
        dialogCG.DOFade(1f, 0.25f);
    }

    public void CloseDialog(bool result)
    {
        // The dialog fades out over 0.25 s and is deactivated only when the tween completes.
        components.dialog.canvasGroup.DOFade(0f, 0.25f).OnComplete(delegate 
        {
            components.dialog.canvasGroup.gameObject.SetActive(false);
        });

        // On confirm the row leaves the lists, except for a cancel dialog whose row has stopped
        // downloading: that row stays listed, and the item's callback also does nothing. A null
        // item reaches DeleteItem, which ignores it.
        if (result && (!components.dialog.caseCancelItem.activeSelf || selectedItem == null || selectedItem.activity.IsDownloading()))
        {
            DeleteItem(selectedItem);
        }

        // Callback
        if (dialogCallback != null)
        {
            // The callback runs after the lists are updated, so a row it kills is already gone
            // from them when its fade ends and RefreshUI runs.
            dialogCallback(result);
        }
    }


    // UI

    public void RefreshUI()
    {
        // Categories
        var itemCategories = components.itemCategories;
        // Each category container shows only while it has at least one row.
        itemCategories.games.container.SetActive((itemCategories.games.items.Count > 0));
        itemCategories.videos.container.SetActive((itemCategories.videos.items.Count > 0));
        itemCategories.playlists.container.SetActive((itemCategories.playlists.items.Count > 0));

        // No Items
        components.noItems.SetActive(items.Count == 0);


        // Delete button
        components.deleteAllButton.SetActive(items.Count > 0);
    }

    #endregion


    #region Reset

    private void Reset()
    {
        activities.Clear();
        downloadedActivities.Clear();

        // Each row is destroyed at once, without the fade.
        for(int i = 0; i < items.Count; i++)
        {
            items[i].Kill(false);
        }
    }

    #endregion


    #region Activities Mgr

    /// <summary>
    /// Gathers activities the same way Init does, then UpdateItems adds and removes rows instead of
    /// building them all again.
    /// </summary>
    private void Refresh()
    {
        // Reset and get all activities
        Reset();
        activities.AddRange(GetAllActivities());

        UpdateActivitiesDownloadStatus(activities);

        UpdateItems();

        RefreshUI();
    }

    private void CreateItem(ActivityInterface activity)
    {
        // A row is made for an activity that is downloading, or downloadable and already
        // downloaded, and that is not hidden; any other activity is skipped.
        bool condition = (activity.IsDownloading() || (activity.IsDownloadable() && activity.IsDownloaded(false))) && !activity.Hidden;

        // Create item
        if(condition)
        {
            GameObject itemGO = Instantiate(components.itemPrefab);
            DiskItemController item = itemGO.GetComponent<DiskItemController>();

            itemGO.name = activity.Name;

            Transform categoryTransform = null;
            // The category is chosen by activity type. An activity of none of the three types gets
            // a null parent, so SetParent puts it at the scene root, and it is counted only in
            // items.
            if(activity is ActivityWithBundle)
            {
                categoryTransform = components.itemCategories.games.list;
                components.itemCategories.games.items.Add(item);
            }
            else if(activity is ActivityVideoRaw)
            {
                categoryTransform = components.itemCategories.videos.list;
                components.itemCategories.videos.items.Add(item);
            }
            else if(activity is ActivityPlaylist)
            {
                categoryTransform = components.itemCategories.playlists.list;
                components.itemCategories.playlists.items.Add(item);
            }

            itemGO.transform.SetParent(categoryTransform, false);

            // Init runs after parenting; Awake already ran during Instantiate, so the row's
            // components are set.
            item.Init(activity, this);
            items.Add(item);
            downloadedActivities.Add(activity);

            // Register child to auto update visibility
            components.scrollNotifyVisible.AddChild(item);
        }
    }

    private void DeleteItem(ActivityInterface activity)
    {
        // Search by id
        DiskItemController foundItem = items.Find(delegate (DiskItemController item)
        {
            // Matches by ID, so another instance of the same activity still finds its row; the
            // first match wins.
            return (item.activity.ID == activity.ID);
        });

        if(foundItem != null)
        {
            DeleteItem(foundItem);
        }
    }

    /// <summary>
    /// Removes the row from its category, from items and from the scroll notifier, but does not
    /// destroy its object, since callers Kill it themselves; a null row does nothing.
    /// </summary>
    private void DeleteItem(DiskItemController item)
    {
        if(item != null)
        {
            // From categories
            if (components.itemCategories.games.items.Contains(item))
            {
                components.itemCategories.games.items.Remove(item);
            }
            else if (components.itemCategories.videos.items.Contains(item))
            {
                components.itemCategories.videos.items.Remove(item);
            }
            else if (components.itemCategories.playlists.items.Contains(item))
            {
                components.itemCategories.playlists.items.Remove(item);
            }

            // From items list
            items.Remove(item);

            // Unregister child from auto update visibility
            components.scrollNotifyVisible.RemoveChild(item);
        }
    }


    private void UpdateItems()
    {
        // Create new activities
        for (int i = 0; i < activities.Count; i++)
        {
            // Rows are added only for activities not already in downloadedActivities.
            if(!downloadedActivities.Contains(activities[i]))
            {
                CreateItem(activities[i]);
            }
        }

        // Delete old activities
        for (int i = 0; i < downloadedActivities.Count; i++)
        {
            // An activity that is no longer listed loses its row through the ID lookup.
            if(!activities.Contains(downloadedActivities[i]))
            {
                DeleteItem(downloadedActivities[i]);
            }
        }
    }

    #endregion


    #region Activities

    private List<ActivityInterface> GetAllActivities()
    {
        var result = new List<ActivityInterface>();

        var topics = AppController.GetInstance()._topics;
        for(int i = 0; i < topics.Count; i++)
        {
            // Activities are joined in topic order, and duplicates across topics are kept.
            result.AddRange(topics[i].GetAllActivities());
        }

        return result;
    }

    private void UpdateActivitiesDownloadStatus(List<ActivityInterface> activities)
    {
        for(int i = 0; i < activities.Count; i++)
        {
            // Each activity recomputes its own download status.
            activities[i].UpdateDownloadStatus();
        }
    }

    #endregion
}
