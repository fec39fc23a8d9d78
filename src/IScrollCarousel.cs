/*
 * Generic horizontal carousel that keeps a list of items, a selected index and a scroll offset,
 * and moves a layout's content so the selected item is centred. Init copies the items, sizes the
 * content from the layout and selects item 0. GoTo clamps the index, gets the item's LayoutBlock
 * from the subclass and hands it to GoToByLayout, which moves the marker and drives MoveScrollTo
 * directly or through a tween. MoveScroll clamps the content position, updates the visible rect
 * and has the layout refresh its visible items.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public abstract class IScrollCarousel<T> : MonoBehaviour
{
    protected const float MARKER_TRANSITION_DURATION = 0.25f;
    protected const float SCROLL_TRANSITION_DURATION = 0.25f;
    protected const string SCROLL_TRANSITION_ID = "ScrollTransition";

    [Header("Scroll Setup")]
    public KidsModeScroll scroll;
    public RectTransform viewport;
    public RectTransform content;
    public RectTransform scrollContainer;
    public bool inverse;

    [Header("Items Container")]
    public Transform container;

    [Header("Selected Marker")]
    public RectTransform marker;

    protected ILayoutBase m_layout;
    protected Rect m_visibleRect;
    protected Image m_markerImage;
    /// <summary>
    /// Equals minus content.anchoredPosition.x, so it lies in 0..max normally and in -max..0 when
    /// inverse.
    /// </summary>
    protected float m_currentScrollValue;
    protected List<T> m_items;
    protected int m_itemSelectedIndex;
    protected float m_viewportWidth;

    public event Action<T> OnItemSelected;

    abstract protected LayoutBlock GetSelectedItemLayout();
    abstract protected GameObject GetItemGameObject(T item);

    public void Init(ILayoutBase layout, List<T> items)
    {
        if (m_items == null)
        {
            // The list is copied, so later changes to the caller's list do not reach the carousel.
            m_items = new List<T>(items);
        }
        else
        {
            m_items.Clear();
            m_items.AddRange(items);
        }
        m_layout = layout;
        m_visibleRect = new Rect(viewport.anchoredPosition, viewport.rect.size);
        if (inverse)
        {
            m_visibleRect.position = new Vector2(m_visibleRect.position.x - GetViewportWidth(), m_visibleRect.position.y);
        }
        m_itemSelectedIndex = 0;
        content.sizeDelta = new Vector2(m_layout.Layout.Width, content.sizeDelta.y);
        m_viewportWidth = viewport.rect.size.x;
        scrollContainer.sizeDelta = new Vector2(viewport.rect.size.x, scrollContainer.sizeDelta.y);
        m_markerImage = marker.GetComponent<Image>();
        HideMarker();
        // Selecting item 0 without animation raises OnItemSelected at once whenever a layout block
        // exists for it.
        GoTo(0);
    }

    public virtual void GoNext(bool animated = false)
    {
        GoTo(m_itemSelectedIndex + 1, animated);
    }

    public virtual void GoPrevious(bool animated = false)
    {
        GoTo(m_itemSelectedIndex - 1, animated);
    }

    public void GoTo(int index, bool animated = false)
    {
        if (m_items.Count > 0)
        {
            // Out-of-range indexes snap to the ends: with 5 items GoTo(7) selects 4 and GoTo(-1)
            // selects 0; an empty list leaves everything unchanged.
            m_itemSelectedIndex = Mathf.Clamp(index, 0, m_items.Count - 1);

            LayoutBlock l = GetSelectedItemLayout();
            if (l != null)
            {
                GoToByLayout(l, animated);
            }
            else
            {
                // When the subclass has no layout block for the selected item, that item is
                // dropped from the list instead of being scrolled to, and the index stays as it
                // is.
                m_items.Remove(GetSelectedItem());
            }
        }
    }

    public void GoTo(T item, bool animated = false)
    {
        int index = m_items.IndexOf(item);
        if (index != -1)
            GoTo(index, animated);
    }

    public void GoToStart(bool animated = false)
    {
        GoTo(0, animated);
    }

    public void GoToEnd(bool animated = false)
    {
        GoTo(GetItemsCount() - 1, animated);
    }

    private void OnCompleteMovement(T currentItem)
    {
        m_markerImage.DOKill();
        m_markerImage.color = Color.white;

        if (OnItemSelected != null)
            OnItemSelected(currentItem);
    }

    public RectTransform GetRectTransform()
    {
        return scrollContainer;
    }

    public float GetWidth()
    {
        return content.sizeDelta.x;
    }

    public float GetScrollMaxValue()
    {
        // The scroll range is the part of the layout that overflows the viewport: width 1500 in a
        // 1000 viewport gives 500, and a layout that fits gives 0.
        if (m_layout.Layout.Width > viewport.rect.size.x)
        {
            return m_layout.Layout.Width - viewport.rect.size.x;
        }

        return 0;
    }

    public float GetViewportWidth()
    {
        return m_viewportWidth;
    }

    public int GetCurrentItemIndex()
    {
        return m_itemSelectedIndex;
    }

    public T GetItem(int index)
    {
        return (index >= 0 && index < m_items.Count) ? m_items[index] : default(T);
    }

    public T GetSelectedItem()
    {
        return GetItem(GetCurrentItemIndex());
    }

    public virtual T GetPreviousToSelectedItem()
    {
        return GetItem(GetCurrentItemIndex() - 1);
    }

    public virtual T GetNextToSelectedItem()
    {
        return GetItem(GetCurrentItemIndex() + 1);
    }

    public int GetItemsCount()
    {
        return m_items.Count;

    }

    public float GetScrollValue()
    {
        return m_currentScrollValue;
    }

    public bool IsAtStart()
    {
        // Exact float comparisons; they hold because MoveScroll clamps the position to exactly 0
        // or the maximum.
        return m_currentScrollValue == 0;
    }

    public bool IsAtEnd()
    {
        return m_currentScrollValue == GetScrollMaxValue();
    }

    public bool IsAtLimit()
    {
        return IsAtStart() || IsAtEnd();
    }

    public bool IsFirstSelected()
    {
        return m_itemSelectedIndex == 0;
    }

    public bool IsLastSelected()
    {
        return m_itemSelectedIndex == m_items.Count - 1;
    }

    public bool HasItem(T item)
    {
        return m_items.Contains(item);
    }

    public void MoveScroll(float movement)
    {
        Vector3 a = content.anchoredPosition;
        float m_currentScrollValueOld = a.x;
        if (inverse)
        {
            // Inverse content moves in 0..max and normal content in -max..0; with max 500, x -100
            // and movement -50, x becomes -150 and the scroll value 150.
            a.x = Mathf.Clamp(movement + m_currentScrollValueOld, 0, GetScrollMaxValue());
        }
        else
        {
            a.x = Mathf.Clamp(movement + m_currentScrollValueOld, -GetScrollMaxValue(), 0);
        }

        content.anchoredPosition = a;
        
        if (inverse)
        {
            // The visible rect follows the scrolled window in layout space, shifted left by the
            // viewport width when inverse, and RefreshScroll passes it to the layout.
            m_visibleRect.position = new Vector2(-a.x - GetViewportWidth(), a.y);
        }
        else
        {
            m_visibleRect.position = new Vector2(-a.x, a.y);
        }
        
        m_currentScrollValue = -a.x;

        RefreshScroll();
    }

    public void MoveScrollTo(float position)
    {
        scroll.Stop();
        float current = -content.anchoredPosition.x;
        // Turns an absolute target into a delta: with x -100 and target 300 the movement is -200,
        // so x becomes -300 and the scroll value 300, subject to clamping.
        MoveScroll(current - position);
    }

    public void RefreshScroll()
    {
        List<Rect> rectList = new List<Rect>();
        rectList.Add(m_visibleRect);
        m_layout.RefreshVisibleItems(rectList);
    }

    public void RefreshMarker()
    {
        if (m_items.Count > 0)
        {
            LayoutBlock l = GetSelectedItemLayout();
            if (l != null)
            {
                MoveMarker(l.Rect);

                DeactivateItems();
                ActivateItem(GetItem(GetCurrentItemIndex()));
            }
        }
    }

    public void RefreshUI()
    {
        m_layout.RefreshUI();
    }

    public virtual void AddItem(T item)
    {
        // The list changes only when the layout hook reports success; the base hooks return false,
        // so without an override these calls change nothing.
        if (AddItemToLayout(item))
        {
            m_items.Add(item);
        }
    }

    public virtual void RemoveItem(T item)
    {
        if (RemoveItemFromLayout(item))
        {
            m_items.Remove(item);
        }
    }

    public virtual void InsertItem(int index, T item)
    {
        if (InsertItemToLayout(index, item))
        {
            m_items.Insert(index, item);
        }
    }

    private void HideMarker()
    {
        if (marker != null)
        {
            marker.gameObject.SetActive(false);
        }
    }

    public void ShowMarker()
    {
        if (marker != null)
        {
            marker.gameObject.SetActive(true);
        }
    }

    private void GoToByLayout(LayoutBlock targetLayout, bool animated = false)
    {
        Rect rectTarget = targetLayout.Rect;

        MoveMarker(rectTarget, animated);

        // Desired transitional offset x
        float desiredOffsetX = rectTarget.position.x;

        if (inverse)
        {
            desiredOffsetX = -desiredOffsetX;
        }

        // Centering activity in scroll
        float scrollX = (desiredOffsetX - (m_viewportWidth / 2)) + (rectTarget.size.x / 2);
        
        if (inverse)
        {
            // In inverse mode this replaces the value above with the original x plus half the
            // viewport width and half the item width.
            scrollX = (-desiredOffsetX) + (m_viewportWidth / 2) + (rectTarget.size.x / 2);
        }
        
        rectTarget.position = new Vector2(scrollX, rectTarget.position.y);
        
        // Item highlighting switches before the scroll starts, so it does not wait for the tween.
        DeactivateItems();

        T currentItem = GetItem(m_itemSelectedIndex);
        ActivateItem(currentItem);

        if (animated)
        {
            // The id is a shared constant, so this stops an earlier scroll tween, from this or any
            // other carousel, before the new tween drives MoveScrollTo; each tween step is clamped
            // again through MoveScroll.
            DOTween.Kill(SCROLL_TRANSITION_ID);
            DOTween.To(() =>
            {
                return m_currentScrollValue;
            }, x =>
            {
                MoveScrollTo(x);
            }, rectTarget.position.x, SCROLL_TRANSITION_DURATION).SetId(SCROLL_TRANSITION_ID).OnComplete(delegate()
            {
                // Only the animated path restores the marker colour, and OnItemSelected fires only
                // when the tween completes, not when the tween is killed.
                OnCompleteMovement(currentItem);
            });
        }
        else
        {
            MoveScrollTo(rectTarget.position.x);

            if (OnItemSelected != null)
                OnItemSelected(currentItem);
        }
    }

    private void MoveMarker(Rect rectTarget, bool animated = false)
    {
        ShowMarker();

        // Reset marker animations
        marker.DOKill();
        m_markerImage.DOKill();

        // The layout rect's y is negated to get the marker's anchored position.
        Vector2 finalPosition = new Vector2(rectTarget.center.x, -rectTarget.center.y);

        if (animated)
        {
            marker.DOAnchorPos(finalPosition, MARKER_TRANSITION_DURATION);
            // During an animated move the marker stays fully transparent until OnCompleteMovement
            // sets it back to white.
            m_markerImage.color = new Color(1, 1, 1, 0);
        }
        else
        {
            marker.anchoredPosition = finalPosition;
        }
    }

    protected virtual bool AddItemToLayout(T item)
    {
        return false;
    }

    protected virtual bool RemoveItemFromLayout(T item)
    {
        return false;
    }

    protected virtual bool InsertItemToLayout(int index, T item)
    {
        return false;
    }

    protected virtual void DeactivateItems()
    {
    }

    protected virtual void ActivateItem(T item)
    {
    }
}
