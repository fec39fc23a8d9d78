using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

using EvleZa;

/// <summary>
/// Horizontal swipe area of the kids' home over two carousels: index 0 is the history (left, drawn
/// right to left) and index 1 the activities. A swipe scrolls the current carousel and, once it
/// stops, selects the tile nearest the centre. Pulling past the start of a carousel by
/// KidsModeController.SCROLL_THRESHOLD switches to the neighbour, unless that one is locked.
/// </summary>
public class KidsModeScroll : ScrollListener
{
    private const int HISTORY_SCROLL_INDEX = 0;
    private const int ACTIVITIES_SCROLL_INDEX = 1;

    public KidsHistoryCarousel historyScroll;
    public KidsActivitiesCarousel activitiesScroll;

    /// <summary>
    /// Below this speed, in canvas units per second, a released swipe snaps to a tile.
    /// </summary>
    public float snapVelocity = 200f;

    public event Action<int> OnScrollChanged;
    public event Action<ActivityInterface> OnActivitySelected;
    public event Action OnDragStart;
    public event Action OnDragStop;

    private KidsActivitiesCarousel[] m_carousels;
    private int m_currentScroll = ACTIVITIES_SCROLL_INDEX;
    private List<int> m_lockedScrolls = new List<int>();
    private List<ActivityInterface> m_allActivities = new List<ActivityInterface>();
    private float m_overscroll;
    private bool m_pendingSnap;

    #region Setup

    /// <summary>
    /// Fills both carousels and selects the last activity, or the first one when it is null or no
    /// longer listed.
    /// </summary>
    public void Init(List<ActivityInterface> activities, ActivityInterface lastActivity)
    {
        m_allActivities = new List<ActivityInterface>(activities);
        m_carousels = new KidsActivitiesCarousel[] { historyScroll, activitiesScroll };

        historyScroll.Init(ActivityHistoryMgr.GetInstance().GetItems());
        activitiesScroll.Init(activities);

        // Subscribed after Init, so the selections made while filling are not reported.
        for (int i = 0; i < m_carousels.Length; i++)
        {
            KidsActivitiesCarousel carousel = m_carousels[i];
            carousel.OnItemSelected += item => OnCarouselItemSelected(carousel, item);
        }

        OnScrollMoved += MoveCurrentScroll;

        ShowScroll(ACTIVITIES_SCROLL_INDEX);

        if (lastActivity != null && activitiesScroll.HasItem(lastActivity))
            activitiesScroll.GoTo(lastActivity);
        else
            activitiesScroll.GoTo(0);
    }

    #endregion

    #region Content

    /// <summary>
    /// Offline, only downloaded activities can run, so the others leave the activities carousel
    /// until RestoreAllActivities.
    /// </summary>
    public void RemoveNotDownloadedActivities()
    {
        List<ActivityInterface> toRemove = new List<ActivityInterface>();
        for (int i = 0; i < activitiesScroll.GetItemsCount(); i++)
        {
            ActivityInterface activity = activitiesScroll.GetItem(i);
            if (!activity.IsDownloaded(false))
                toRemove.Add(activity);
        }

        for (int i = 0; i < toRemove.Count; i++)
        {
            activitiesScroll.RemoveItem(toRemove[i]);
        }
    }

    /// <summary>
    /// Puts every removed activity back at its place in the original order.
    /// </summary>
    public void RestoreAllActivities()
    {
        int index = 0;
        for (int i = 0; i < m_allActivities.Count; i++)
        {
            if (!activitiesScroll.HasItem(m_allActivities[i]))
                activitiesScroll.InsertItem(index, m_allActivities[i]);
            index++;
        }
    }

    public void RefreshUI()
    {
        for (int i = 0; i < m_carousels.Length; i++)
        {
            m_carousels[i].RefreshUI();
        }
    }

    #endregion

    #region Locked scrolls

    public void AddLockedScroll(int scrollIndex)
    {
        if (!m_lockedScrolls.Contains(scrollIndex))
            m_lockedScrolls.Add(scrollIndex);
    }

    public void RemoveLockedScroll(int scrollIndex)
    {
        m_lockedScrolls.Remove(scrollIndex);
    }

    public bool HasLockedScroll(int scrollIndex)
    {
        return m_lockedScrolls.Contains(scrollIndex);
    }

    #endregion

    #region Navigation

    public void GoNext(bool animated = false)
    {
        GetCurrentScroll().GoNext(animated);
    }

    public void GoPrevious(bool animated = false)
    {
        GetCurrentScroll().GoPrevious(animated);
    }

    /// <summary>
    /// An activity that is not in the current carousel is looked for in the activities one, which
    /// then becomes current.
    /// </summary>
    public void GoTo(ActivityInterface activity)
    {
        if (!GetCurrentScroll().HasItem(activity) && activitiesScroll.HasItem(activity))
        {
            GotoScroll(ACTIVITIES_SCROLL_INDEX, false, true);
        }
        GetCurrentScroll().GoTo(activity, true);
    }

    public void GoTo(int itemIndex, bool animated)
    {
        GetCurrentScroll().GoTo(itemIndex, animated);
    }

    /// <summary>
    /// Makes another carousel current; a locked or unknown one is refused. With notify,
    /// OnScrollChanged reports the new index. Animated moves the new carousel in from the side it
    /// lies on.
    /// </summary>
    public void GotoScroll(int scrollIndex, bool animated, bool notify)
    {
        if (scrollIndex < 0 || scrollIndex >= m_carousels.Length || scrollIndex == m_currentScroll || HasLockedScroll(scrollIndex))
            return;

        int previous = m_currentScroll;
        Stop();
        m_overscroll = 0f;
        m_pendingSnap = false;
        ShowScroll(scrollIndex);

        if (animated)
        {
            RectTransform rect = GetCurrentScroll().GetRectTransform();
            Vector2 position = rect.anchoredPosition;
            float side = scrollIndex < previous ? -1f : 1f;
            rect.anchoredPosition = new Vector2(position.x + side * GetCurrentScroll().GetViewportWidth(), position.y);
            rect.DOAnchorPos(position, 0.25f);
        }

        if (notify && OnScrollChanged != null)
            OnScrollChanged(scrollIndex);
    }

    public int GetCurrentIndex()
    {
        return m_currentScroll;
    }

    #endregion

    #region Queries

    public ActivityInterface GetCurrentActivity()
    {
        return GetCurrentScroll().GetSelectedItem();
    }

    public ActivityInterface GetPreviousToCurrentActivity()
    {
        return GetCurrentScroll().GetPreviousToSelectedItem();
    }

    public ActivityInterface GetNextToCurrentActivity()
    {
        return GetCurrentScroll().GetNextToSelectedItem();
    }

    public bool IsFirstSelected()
    {
        return GetCurrentScroll().IsFirstSelected();
    }

    public bool IsLastSelected()
    {
        return GetCurrentScroll().IsLastSelected();
    }

    #endregion

    #region Drag

    public override void OnBeginDrag(PointerEventData data)
    {
        base.OnBeginDrag(data);
        m_overscroll = 0f;
        m_pendingSnap = false;
        if (OnDragStart != null)
            OnDragStart();
    }

    public override void OnEndDrag(PointerEventData data)
    {
        base.OnEndDrag(data);
        m_pendingSnap = true;
        if (OnDragStop != null)
            OnDragStop();
    }

    protected override void OnDragMovement(PointerEventData data)
    {
        // The scale factor is read on the first drag; screen pixels become canvas units.
        if (m_fScaleFactor == 0f)
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            m_fScaleFactor = (canvas != null && canvas.scaleFactor > 0f) ? canvas.scaleFactor : 1f;
        }

        m_movement = data.delta.x / m_fScaleFactor;
    }

    protected override void Update()
    {
        base.Update();

        if (m_pendingSnap && !m_dragging && Mathf.Abs(GetVelocity()) < snapVelocity)
        {
            m_pendingSnap = false;
            Stop();
            Snap();
        }
    }

    #endregion

    private KidsActivitiesCarousel GetCurrentScroll()
    {
        return m_carousels[m_currentScroll];
    }

    private void ShowScroll(int scrollIndex)
    {
        m_currentScroll = scrollIndex;
        for (int i = 0; i < m_carousels.Length; i++)
        {
            m_carousels[i].GetRectTransform().gameObject.SetActive(i == scrollIndex);
        }
    }

    /// <summary>
    /// Moves the current carousel. A drag that the carousel can't follow because it is at its
    /// start adds up; past the threshold the neighbour on that side becomes current.
    /// </summary>
    private void MoveCurrentScroll(float movement)
    {
        KidsActivitiesCarousel carousel = GetCurrentScroll();
        float before = carousel.GetScrollValue();
        carousel.MoveScroll(movement);

        if (!m_dragging || carousel.GetScrollValue() != before || !carousel.IsAtStart())
        {
            m_overscroll = 0f;
            return;
        }

        m_overscroll += movement;
        if (Mathf.Abs(m_overscroll) >= KidsModeController.SCROLL_THRESHOLD)
        {
            // Pulling right goes to the carousel on the left, pulling left to the one on the right.
            int target = m_overscroll > 0f ? m_currentScroll - 1 : m_currentScroll + 1;
            m_overscroll = 0f;
            GotoScroll(target, true, true);
        }
    }

    /// <summary>
    /// Selects the tile nearest the centre; if it is the selected one already, only re-centres.
    /// </summary>
    private void Snap()
    {
        KidsActivitiesCarousel carousel = GetCurrentScroll();
        int index = carousel.GetCenteredItemIndex();
        if (index == -1)
            return;

        if (index == carousel.GetCurrentItemIndex())
            carousel.Recenter();
        else
            carousel.GoTo(index, true);
    }

    private void OnCarouselItemSelected(KidsActivitiesCarousel carousel, ActivityInterface item)
    {
        if (carousel == GetCurrentScroll() && item != null && OnActivitySelected != null)
            OnActivitySelected(item);
    }
}
