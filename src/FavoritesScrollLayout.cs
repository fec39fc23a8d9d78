/*
 * Bounded vertical scroll over the favorites layout, without the wrapping used for topics. Init
 * builds the layout, subscribes MoveScroll and refreshes the visible items. Every move clamps the
 * content between the top and the last full viewport, resizes the content to the layout height and
 * refreshes. Adding or removing a favorite refreshes too.
 */
using UnityEngine;
using System.Collections.Generic;

public class FavoritesScrollLayout : MonoBehaviour
{
    public EducatorsModeScroll scroll;
    public RectTransform viewport;
    public RectTransform content;

    private FavoritesLayout m_favsLayout;

    private Rect m_visibleRect;

    public Transform favCategoriesContainer;
    public Transform favActivitiesContainer;

    public void Init(List<string> favoritesList)
    {
        m_favsLayout = new FavoritesLayout(favoritesList, favCategoriesContainer, favActivitiesContainer);

        m_visibleRect = new Rect(viewport.anchoredPosition, viewport.rect.size);

        scroll.OnScrollMoved += MoveScroll;

        RefreshFavorites();
    }

    public void AddFavorite(string activityId)
    {
        m_favsLayout.AddFavorite(activityId, favActivitiesContainer);
        RefreshFavorites();
    }

    public void RemoveFavorite(string activityId)
    {
        m_favsLayout.RemoveFavorite(activityId);
        RefreshFavorites();
        // Removal can shorten the layout, so MoveScroll(0) re-clamps the position and resizes the
        // content.
        MoveScroll(0);
    }

    private void MoveScroll(float movement)
    {
        // Gestionamos el desplazamiento en Y
        Vector3 newPosition = content.anchoredPosition;

        float maxContentY = 0;

        // Ajustamos el desplazamiento de la vista para que no pueda salirse de los bordes del viewport
        if (m_favsLayout.Layout.Height > viewport.rect.size.y)
        {
            maxContentY = (m_favsLayout.Layout.Height - viewport.rect.size.y);
        }

        // For a layout of 1500 and a viewport of 800, maxContentY is 700, so y 650 plus a move of
        // 100 stops at 700. A layout shorter than the viewport leaves the range at 0.
        newPosition.y = Mathf.Clamp(movement + newPosition.y, 0, maxContentY);

        content.anchoredPosition = newPosition;
        // Content is resized on every move because adding or removing favorites changes the layout
        // height.
        content.sizeDelta = new Vector2(content.sizeDelta.x, m_favsLayout.Layout.Height);
        m_visibleRect.position = new Vector2(newPosition.x, newPosition.y);

        RefreshFavorites();
    }

    private void RefreshFavorites()
    {
        List<Rect> rects = new List<Rect>();
        rects.Add(m_visibleRect);
        m_favsLayout.RefreshVisibleItems(rects);
    }

    public void RefreshUI()
    {
        m_favsLayout.RefreshUI();
    }
}
