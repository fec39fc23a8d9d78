/*
 * Produces an endless vertical scroll over all topics using three identical ActivitiesLayout
 * copies, one shifted up and one shifted down by the full layout height. Init must run first: it
 * builds the copies, subscribes MoveScroll to the scroll's OnScrollMoved and sets up the visible,
 * auxiliary and selector rects. Every move goes through MoveScrollToPosition. That method moves
 * the content and wraps its position past either end, then refreshes visible items in all three
 * copies against one or two rects. When the topic under a one-unit-high line at the viewport's
 * middle changes, it reports the new topic to EducatorsModeController.
 */
using UnityEngine;
using System.Collections.Generic;

using EvleZa;

public class ActivitiesScrollLayout : MonoBehaviour
{
    private const float MOVE_TO_ACTIVITY_OFFSET = 20;

    public EducatorsModeScroll scroll;
    public RectTransform viewport;
    public RectTransform content;

    [Header("Item containers")]
    public Transform topicsContainer;
    public Transform categoriesContainer;
    public Transform activitiesContainer;

    private ActivitiesLayout m_layout;
    private ActivitiesLayout m_layoutUp;
    private ActivitiesLayout m_layoutDown;
    /// <summary>
    /// m_visibleRect is the viewport in content coordinates. m_auxRect is a second window used only
    /// while the view crosses a wrap seam. m_selectorRect is a one-unit-high line across the
    /// viewport's middle.
    /// </summary>
    private Rect m_visibleRect;
    private Rect m_auxRect;
    private Rect m_selectorRect;
    /// <summary>
    /// Holds the last topic sent to EducatorsModeController, so ChangeTopic fires only when the
    /// selection changes.
    /// </summary>
    private TopicMgr m_lastTopicSelected;

    public void Init()
    {
        List<TopicMgr> topics = AppController.GetInstance()._topics;
        // All three copies share the same topic list and containers, so their pooled items are
        // parented under the same transforms.
        m_layout = new ActivitiesLayout(topics, topicsContainer, categoriesContainer, activitiesContainer);
        m_layoutUp = new ActivitiesLayout(topics, topicsContainer, categoriesContainer, activitiesContainer);
        m_layoutDown = new ActivitiesLayout(topics, topicsContainer, categoriesContainer, activitiesContainer);

        // desplazamos los layouts para tener las tres partes del scroll
        m_layoutUp.Layout.Y += m_layout.Layout.Height;
        // With a layout height of 3000, the up copy's Y grows by 3000 and the down copy's shrinks
        // by 3000, so each copy sits one full height from the main one.
        m_layoutDown.Layout.Y -= m_layout.Layout.Height;


        scroll.OnScrollMoved += MoveScroll;

        m_visibleRect = new Rect(viewport.anchoredPosition, viewport.rect.size);
        m_auxRect = new Rect(viewport.anchoredPosition, viewport.rect.size);

        // The selector sits half a viewport below the viewport's position. For a viewport at y 0
        // with height 800 it lies at y 400, viewport-wide and 1 unit tall.
        Vector2 position = new Vector2(viewport.anchoredPosition.x, (viewport.anchoredPosition.y + (viewport.rect.size.y / 2)));
        Vector2 size = new Vector2(viewport.rect.size.x, 1);
        m_selectorRect = new Rect(position, size);

        List<Rect> rects = new List<Rect>();
        rects.Add(m_visibleRect);
        // Only the main copy is refreshed here, and the selection is read from it once its visible
        // items exist.
        m_layout.RefreshVisibleItems(rects);
        m_lastTopicSelected = m_layout.GetTopicSelected(m_selectorRect);
        if (m_lastTopicSelected != null)
        {
            UIMgr.GetInstance().GetController<EducatorsModeController>().ChangeTopic(m_lastTopicSelected, true, false, true);
        }

        // Content height covers a single copy, and MoveScrollToPosition wraps the position to stay
        // within about that range.
        content.sizeDelta = new Vector2(content.sizeDelta.x, m_layout.Layout.Height);
    }

    public void MoveScrollToTopic(TopicMgr topic)
    {
        // Nothing moves when the topic has no layout. Otherwise the content y is the negated
        // layout y, so a topic at y -1200 gives content y 1200.
        if (m_layout.GetTopicLayout(topic) != null)
        {
            Vector3 newPosition = content.anchoredPosition;
            newPosition.y = -m_layout.GetTopicLayout(topic).Layout.Position.y;
            MoveScrollToPosition(newPosition);
        }
    }

    public void MoveScrollToActivity(string activityID)
    {
        // Centres the activity in the viewport, and nothing happens when the ID is not found. For
        // an activity at y -1000, height 200 and a viewport of 800, the result is 1000 + 100 - 400
        // = 700.
        if (m_layout.GetChildByID(activityID) != null)
        {
            float posicionActividadSeleccionada = -m_layout.GetChildByID(activityID).Layout.Position.y;
            float alturaActividadSeleccionada = m_layout.GetChildByID(activityID).Layout.Height;

            Vector3 newPosition = content.anchoredPosition;
            newPosition.y = posicionActividadSeleccionada + (alturaActividadSeleccionada / 2) - (m_visibleRect.height / 2);
            MoveScrollToPosition(newPosition);
        }
    }

    /// <summary>
    /// Looks in the main copy first, then the up copy, then the down copy. The first non-null item
    /// is returned, or null when no copy shows that activity.
    /// </summary>
    public GameObject GetActivityItem(string activityID)
    {
        GameObject item = null;

        item = m_layout.GetActivityItem(activityID);

        if (item == null)
        {
            item = (m_layoutUp.GetActivityItem(activityID));
            if (item == null)
            {
                item = (m_layoutDown.GetActivityItem(activityID));
            }
        }

        return item;
    }

    public void RefreshUI()
    {
        m_layout.RefreshUI();
        m_layoutUp.RefreshUI();
        m_layoutDown.RefreshUI();
    }

    /// <summary>
    /// The drag delta is added to the current content y, and the total then goes through the shared
    /// wrap and refresh path.
    /// </summary>
    private void MoveScroll(float movement)
    {
        Vector3 newPosition = content.anchoredPosition;
        newPosition.y = movement + newPosition.y;
        MoveScrollToPosition(newPosition);
    }

    private void MoveScrollToPosition(Vector3 newPosition)
    {
        // Gestionamos el desplazamiento en Y
        float maxContentY = (m_layout.Layout.Height - viewport.rect.size.y);

        List<Rect> rects = new List<Rect>();
        List<ActivitiesLayout> layouts = new List<ActivitiesLayout>();

        layouts.Add(m_layout);

        content.anchoredPosition = newPosition;
        m_visibleRect.position = new Vector2(newPosition.x, newPosition.y);
        rects.Add(m_visibleRect);

        // At or past either end the view straddles a seam, so a second rect one full height away
        // covers the other side. With height 3000, y -100 gives aux y 2900, and y 2300 gives aux y
        // -700.
        if ((newPosition.y <= 0) || (newPosition.y >= maxContentY))
        {

            Vector2 auxPosition = new Vector2(newPosition.x, newPosition.y);
            if (newPosition.y <= 0)
            {
                auxPosition.y = (m_layout.Layout.Height + newPosition.y);
            }
            else
            {
                auxPosition.y = (newPosition.y - m_layout.Layout.Height);
            }

            m_auxRect.position = auxPosition;
            rects.Add(m_auxRect);

            // Past a full height the position jumps to 0, and below minus the viewport height it
            // jumps to maxContentY. With a viewport of 800, y 3050 becomes 0 and y -850 becomes
            // 2200.
            if (newPosition.y > m_layout.Layout.Height)
            {
                newPosition.y = 0;
            }

            if (newPosition.y < (-viewport.rect.size.y))
            {
                newPosition.y = maxContentY;
            }

            content.anchoredPosition = newPosition;
        }


        // Every copy is refreshed against the same one or two rects.
        m_layout.RefreshVisibleItems(rects);
        m_layoutUp.RefreshVisibleItems(rects);
        m_layoutDown.RefreshVisibleItems(rects);

        // Moves the selector to the viewport middle, wrapping negatives by one height. With height
        // 3000 and viewport 800, y -500 becomes -100 and then 2900. Only the main copy is tested.
        newPosition.y += (viewport.rect.size.y / 2);

        if (newPosition.y < 0)
            newPosition.y += m_layout.Layout.Height;

        m_selectorRect.position = new Vector2(newPosition.x, newPosition.y);
        TopicMgr selectedTopic = m_layout.GetTopicSelected(m_selectorRect);

        // A null result, such as a gap between topics, keeps the previous selection.
        if (selectedTopic != null && selectedTopic != m_lastTopicSelected)
        {
            m_lastTopicSelected = selectedTopic;
            UIMgr.GetInstance().GetController<EducatorsModeController>().ChangeTopic(selectedTopic, true, false, false);
        }
    }
}
