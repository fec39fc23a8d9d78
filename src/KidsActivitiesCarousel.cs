using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Carousel of the kids' home activities: a row of pooled KidsActivityController tiles with the
/// selected one scaled up and centred.
/// </summary>
public class KidsActivitiesCarousel : IScrollCarousel<ActivityInterface>
{
    protected const string RESOURCE_ACTIVITY_PATH = "Interface/KidsMode/Activities/Activity";

    [Header("Items Layout")]
    public Vector2 itemSize = new Vector2(400f, 400f);
    public float space = 40f;

    protected KidsCarouselLayout m_carouselLayout;

    public void Init(List<ActivityInterface> items)
    {
        m_carouselLayout = new KidsCarouselLayout(items, container, RESOURCE_ACTIVITY_PATH, itemSize, space, inverse, IsSelected);
        Init(m_carouselLayout, items);
    }

    /// <summary>
    /// Index of the item whose centre is nearest to the centre of the viewport; -1 when empty.
    /// </summary>
    public int GetCenteredItemIndex()
    {
        int result = -1;
        float bestDistance = float.MaxValue;
        float center = GetViewportCenter();

        for (int i = 0; i < m_items.Count; i++)
        {
            ILayoutBase child = m_carouselLayout.GetChildByID(m_items[i].ID);
            if (child == null)
                continue;

            float distance = Mathf.Abs(child.Layout.Rect.center.x - center);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                result = i;
            }
        }
        return result;
    }

    /// <summary>
    /// Scrolls back to centre the selected item without selecting it again.
    /// </summary>
    public void Recenter()
    {
        LayoutBlock l = GetSelectedItemLayout();
        if (l == null)
            return;

        float target = l.Rect.center.x + (inverse ? GetViewportWidth() / 2 : -GetViewportWidth() / 2);
        DOTween.Kill(SCROLL_TRANSITION_ID);
        DOTween.To(() => m_currentScrollValue, x => MoveScrollTo(x), target, SCROLL_TRANSITION_DURATION).SetId(SCROLL_TRANSITION_ID);
    }

    public override void RemoveItem(ActivityInterface item)
    {
        ActivityInterface selected = GetSelectedItem();
        base.RemoveItem(item);
        KeepSelection(selected);
    }

    public override void InsertItem(int index, ActivityInterface item)
    {
        ActivityInterface selected = GetSelectedItem();
        base.InsertItem(index, item);
        KeepSelection(selected);
    }

    public override void AddItem(ActivityInterface item)
    {
        ActivityInterface selected = GetSelectedItem();
        base.AddItem(item);
        KeepSelection(selected);
    }

    protected override LayoutBlock GetSelectedItemLayout()
    {
        ActivityInterface item = GetSelectedItem();
        if (item == null)
            return null;

        ILayoutBase child = m_carouselLayout.GetChildByID(item.ID);
        return child != null ? child.Layout : null;
    }

    protected override GameObject GetItemGameObject(ActivityInterface item)
    {
        return item != null ? m_carouselLayout.GetActivityItem(item.ID) : null;
    }

    protected override bool AddItemToLayout(ActivityInterface item)
    {
        m_carouselLayout.AddActivity(item);
        return true;
    }

    protected override bool InsertItemToLayout(int index, ActivityInterface item)
    {
        m_carouselLayout.InsertActivity(index, item);
        return true;
    }

    protected override bool RemoveItemFromLayout(ActivityInterface item)
    {
        return m_carouselLayout.RemoveActivity(item);
    }

    protected override void DeactivateItems()
    {
        List<KidsActivityController> tiles = m_carouselLayout.GetVisibleTiles();
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].SetSelected(false);
        }
    }

    protected override void ActivateItem(ActivityInterface item)
    {
        GameObject go = GetItemGameObject(item);
        if (go != null)
            go.GetComponent<KidsActivityController>().SetSelected(true);
    }

    /// <summary>
    /// The centre of the viewport in layout coordinates. The inverse layout grows to the left of
    /// its origin, so there the scroll value counts from the right edge.
    /// </summary>
    private float GetViewportCenter()
    {
        return inverse ? m_currentScrollValue - GetViewportWidth() / 2 : m_currentScrollValue + GetViewportWidth() / 2;
    }

    /// <summary>
    /// After the list changes, the index follows the item that was selected. If that item left,
    /// the item now at its place is selected.
    /// </summary>
    private void KeepSelection(ActivityInterface selected)
    {
        content.sizeDelta = new Vector2(m_layout.Layout.Width, content.sizeDelta.y);

        int index = selected != null ? m_items.IndexOf(selected) : -1;
        if (index != -1)
        {
            m_itemSelectedIndex = index;
            RefreshScroll();
            RefreshMarker();
        }
        else if (m_items.Count > 0)
        {
            GoTo(m_itemSelectedIndex);
        }
        else
        {
            RefreshScroll();
        }
    }

    private bool IsSelected(string activityId)
    {
        ActivityInterface selected = GetSelectedItem();
        return selected != null && selected.ID == activityId;
    }
}
