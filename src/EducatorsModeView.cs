/*
 * Carries out the visual side of the educators home for its controller. It creates topic items,
 * moves the topic scroll snap, refreshes the title and content, switches between content and
 * favorites, and animates a favorited item flying to the favorites icon. All topic scroll moves
 * share the DOTween id "scrollTransition", so a new move kills the running one. An animated move
 * disables snapping, and OnScrollTransitionComplete enables it again and shows the selected
 * marker. Everything is reached through controller.components, so controller must be set before
 * any call.
 */
using DG.Tweening;
using Belsadex.Bravetor.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EducatorsModeView : MonoBehaviour
{
    [HideInInspector]
    public EducatorsModeController controller;

    Dictionary<string, GameObject> m_favoritesActivities;
    Dictionary<CategoryMgr, GameObject> m_favoritesCategories;
    Dictionary<CategoryMgr, List<string>> m_favoritesPerCategories;


    /// <summary>
    /// Handler for ForParentsController.OnClose: turns the home canvas back on and sets the
    /// subscription and rate-us analytics sources to the launcher.
    /// </summary>
    public void EnableRender()
    {
        controller.components.homeCanvas.enabled = true;
        Events.SetContextParam(Events.Context.Subscription, Events.Parameter.Source, "launcher");
        Events.SetContextParam(Events.Context.Rate_Us_Reward, Events.Parameter.Source, "launcher");
    }

    /// <summary>
    /// Handler for ForParentsController.OnShow.
    /// </summary>
    public void DisableRender()
    {
        controller.components.homeCanvas.enabled = false;
    }

    public void DoScrollAnimation()
    {

    }

    #region Topics
    public void DrawTopics()
    {
        controller.components.offlineImage.SetActive(!NetworkMgr.GetInstance().HasInternetConnection());

        List<TopicMgr> topics = AppController.GetInstance()._topics;
        // One prefab per topic in AppController's order, so controller.topicItems[i] matches
        // topics[i] and the i-th child of topicsParent.
        for (int i = 0; i < topics.Count; i++)
        {
            GameObject topicObj = Instantiate<GameObject>(controller.components.topicPrefab);

            // With worldPositionStays false, the prefab keeps its local layout values under the
            // new parent.
            topicObj.transform.SetParent(controller.components.topicsParent, false);

            TopicItemController ctrl = topicObj.GetComponent<TopicItemController>();

            ctrl.Init(topics[i]);

            controller.AddTopicItem(ctrl);

            topicObj.name = "Topic - " + ctrl.topic.Name;
        }
    }

    public void MoveTopicScroll(int index, bool animated = true, bool force = false)
    {
        ScrollSnap scroll = controller.components.topicScrollSnap;

        int currentIndex = scroll.GetCurrentPage();

        // Skips the move when the scroll already shows that page, unless force is set.
        if (currentIndex != index || force)
        {
            float normalizedValue = scroll.GetNormalizedValueFromPage(index);
            float sValue = scroll.GetScrollNormalizedPosition();

            // Kills any running topic scroll tween so two moves never drive the position at once.
            DOTween.Kill("scrollTransition");
            if (animated)
            {
                // Snapping stays off while the tween runs, and OnScrollTransitionComplete turns it
                // back on. The getter only supplies the start value.
                scroll.Disable();
                DOTween.To(() => sValue, x => scroll.SetScrollNormalizedPosition(x), normalizedValue, 0.5f)
                .SetId("scrollTransition")
                .SetEase(Ease.OutExpo)
                .OnComplete(OnScrollTransitionComplete);
            }
            else
            {
                // A jump leaves snapping as it was and does not show the marker.
                scroll.SetScrollNormalizedPosition(normalizedValue);
            }

        }
    }

    public void MoveContentScroll(TopicMgr topic)
    {
        controller.components.contentScroll.MoveScrollToTopic(topic);
    }

    public void InitialScrollAnimation(int index)
    {
        // Topic Scroll
        ScrollSnap scroll = controller.components.topicScrollSnap;

        scroll.SetScrollNormalizedPosition(1);

        float normalizedValue = scroll.GetNormalizedValueFromPage(index);
        float sValue = scroll.GetScrollNormalizedPosition();
        // Starts from the top (1), and the time grows with distance: a page at 0 takes 1.4s and a
        // page at 1 takes 0.4s, at a linear pace.
        float duration = 0.4f + Mathf.Abs(normalizedValue - 1);
        DOTween.Kill("scrollTransition");
        scroll.Disable();
        DOTween.To(() => sValue, x => scroll.SetScrollNormalizedPosition(x), normalizedValue, duration)
            .SetId("scrollTransition")
            .SetEase(Ease.Linear)
            .OnComplete(OnScrollTransitionComplete);
    }

    public void RefreshUI(bool force = false)
    {
        TopicItemController topicItem = controller.GetCurrentTopicItem();

        // With force and no current topic, index is -1 and topicItem is null. The top bar is then
        // left as it is.
        if (topicItem == null && !force)
        {
            return;
        }

        int index = controller.GetTopicItemIndex(topicItem);

        if (topicItem != null)
        {
            RefreshTopbar(topicItem);
        }

        MoveTopicScroll(index, true, true);

        // A running transition keeps snapping off; its OnComplete enables it.
        if (!DOTween.IsTweening("scrollTransition"))
            controller.components.topicScrollSnap.Enable();

        controller.components.contentScroll.RefreshUI();

        controller.components.offlineImage.SetActive(!NetworkMgr.GetInstance().HasInternetConnection());
    }

    public void RefreshTopbar(TopicItemController topicItem)
    {
        controller.components.topBarTitle.text = Localization.GetText(topicItem.topic.KeyTranslate);
    }

    public void ResetTopicsSelected()
    {
        List<TopicItemController> itemControllers = controller.topicItems;

        for (int i = 0; i < itemControllers.Count; i++)
        {
            itemControllers[i].SetSelected(false);
        }
    }

    public void SetTopicSelected(TopicItemController topicItem)
    {
        // Clearing all items first leaves exactly the given one highlighted.
        ResetTopicsSelected();

        topicItem.SetSelected(true);
    }

    #endregion

    #region Favorites

    public void ShowFavorites()
    {
        controller.components.topBarTitle.text = Localization.GetText("favorites.title");

        Color color = Color.white;
        ColorUtility.TryParseHtmlString("#1ad3fd", out color);

        controller.components.favoritesNode.SetActive(true);
        controller.components.contentNode.SetActive(false);
    }

    public void HideFavorites()
    {
        controller.components.favoritesNode.SetActive(false);
        controller.components.contentNode.SetActive(true);
    }

    public void CreateFavorites(List<string> favoritesList)
    {
        controller.components.favoritesScroll.Init(favoritesList);
    }

    public void AddFavorite(string activityId)
    {
        controller.components.favoritesScroll.AddFavorite(activityId);
    }

    public void RemoveFavorite(string activityId)
    {
        controller.components.favoritesScroll.RemoveFavorite(activityId);
    }

    #endregion

    public void AnimateFavorite(ActivityItemController activity)
    {
        if (activity == null)
        {
            return;
        }

        // A temporary copy of the item's icon flies to the favorites icon, so the real item stays
        // in place.
        GameObject imageGO = new GameObject();
        Image image = imageGO.AddComponent<Image>();
        image.sprite = activity.components.icon.sprite;
        imageGO.transform.SetParent(controller.components.favoritesParent.transform, false);

        RectTransform rect = activity.GetComponent<RectTransform>();
        // Placed at the world-space centre of the item and sized like it.
        imageGO.transform.position = rect.TransformPoint(rect.rect.center);
        imageGO.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.rect.width, rect.rect.height);

        Vector3 star = controller.components.favoritesIconNode.transform.position;

        imageGO.transform.DOMove(star, 1);

        image.DOFade(0, 1.5f);

        // Move and scale both take 1s, and the copy is destroyed when the scale ends, before the
        // 1.5s fade would finish.
        imageGO.transform.DOScale(0, 1).OnComplete(()=>
        {
            Destroy(imageGO);
        });

    }

    void OnScrollTransitionComplete()
    {
        controller.components.topicScrollSnap.Enable();
        controller.components.selectedMarker.SetActive(true);
    }
}
