/*
 * Builds the favorites column as a vertical block with one FavoritesCategoryLayout per category
 * that holds at least one favorite. A category block is created with its first favorite and
 * dropped when its last favorite goes. Four dictionaries are kept in step: category to layout,
 * category ID to category for RequestChildremItem, activity ID to activity layout, and category to
 * its favorite IDs. Category items are pooled under the categories container, and activities go to
 * whichever container AddFavorite receives.
 */
using UnityEngine;
using System.Collections.Generic;

using EvleZa;

public class FavoritesLayout : ILayoutBase
{
    private const string RESOURCE_TOPIC_LAYOUT_PATH = "Interface/Home/Layout/Favorites/Topic";
    private const string RESOURCE_CATEGORY_PATH = "Interface/Home/Categories/Category";
    private const string RESOURCE_ACTIVITY_PATH = "Interface/Home/Activities/Activity";

    private Dictionary<CategoryMgr, CategoryLayout> m_favoritesCategories;
    private Dictionary<string, CategoryMgr> m_categories;
    private Dictionary<string, ILayoutBase> m_favoritesActivities;
    private Dictionary<CategoryMgr, List<string>> m_favoritesPerCategories;

    public FavoritesLayout(List<string> favorites, Transform favCategoriesContainer, Transform favActivitiesContainer)
    {
        m_childrenParent = favCategoriesContainer;
        m_favoritesCategories = new Dictionary<CategoryMgr, CategoryLayout>();
        m_categories = new Dictionary<string, CategoryMgr>();
        m_favoritesActivities = new Dictionary<string, ILayoutBase>();
        m_favoritesPerCategories = new Dictionary<CategoryMgr, List<string>>();

        Setup(favorites, favActivitiesContainer);
    }

#region Public

    /// <summary>
    /// New categories are appended at the end, so categories appear in the order of their first
    /// favorite. Adding an ID already present replaces its m_favoritesActivities entry and appends
    /// it again to the category's list.
    /// </summary>
    public void AddFavorite(string activityID, Transform favActivitiesContainer)
    {
        ActivityInterface activity = AppController.GetInstance().GetActivity(activityID);
        CategoryLayout favoriteCategory = null;
        // Si no tengo todavia la categoria la creo
        if (!m_favoritesCategories.TryGetValue(activity._categoryManager, out favoriteCategory))
        {
            favoriteCategory = new FavoritesCategoryLayout(activity._categoryManager.ID, new List<ActivityInterface>(), favActivitiesContainer, RESOURCE_ACTIVITY_PATH);
            m_layout.Add(favoriteCategory.Layout);
            m_children.Add(favoriteCategory);
            m_favoritesCategories[activity._categoryManager] = favoriteCategory;
            m_categories[activity._categoryManager.ID] = activity._categoryManager;
            m_favoritesPerCategories[activity._categoryManager] = new List<string>();
        }

        // AddActivity returns null for a hidden activity, and that null is what gets stored.
        m_favoritesActivities[activityID] = favoriteCategory.AddActivity(activity);
        m_favoritesPerCategories[activity._categoryManager].Add(activityID);
    }

    /// <summary>
    /// Returns without changes when the ID is not a favorite or its category has no layout. The
    /// activity is fetched first only to reach its category.
    /// </summary>
    public void RemoveFavorite(string activityID)
    {
        ActivityInterface activity = AppController.GetInstance().GetActivity(activityID);
        ILayoutBase activityLayout = null;
        if (!m_favoritesActivities.TryGetValue(activityID, out activityLayout))
        {
            return;
        }

        CategoryLayout favoriteCategory = null;
        if (!m_favoritesCategories.TryGetValue(activity._categoryManager, out favoriteCategory))
        {
            return;
        }

        favoriteCategory.RemoveChild(activityLayout);

        m_favoritesActivities.Remove(activityID);
        m_favoritesPerCategories[activity._categoryManager].Remove(activityID);

        // si no tengo ninguna actividad en la categoria la borro
        if (m_favoritesPerCategories[activity._categoryManager].Count == 0)
        {
            // The empty category is taken out of the vertical block, both lookups and the children
            // list. Its empty ID list stays in m_favoritesPerCategories and is replaced if the
            // category is created again.
            m_layout.Remove(favoriteCategory.Layout);
            m_favoritesCategories.Remove(activity._categoryManager);
            m_categories.Remove(activity._categoryManager.ID);

            RemoveChild(favoriteCategory);
        }
    }
    #endregion

    protected override GameObject RequestChildremItem(string childrenId)
    {
        // Only categories registered through AddFavorite are in m_categories, so any other ID
        // throws KeyNotFoundException.
        CategoryMgr category = m_categories[childrenId];

        PoolMgr.ParamsObject paramsObj = new PoolMgr.ParamsObject();
        paramsObj.AddParam("Category", category);

        GameObject prefab = PoolMgr.GetInstance().GetPoolObject(RESOURCE_CATEGORY_PATH, paramsObj, m_childrenParent);
        prefab.name = string.Format("Category {0} - {1}", category.Name, category.ID);

        return prefab;
    }

    private void Setup(List<string> favorites, Transform favActivitiesContainer)
    {
        // m_layout and m_children must exist before AddFavorite runs, since it appends to both.
        m_layout = LayoutBlock.GetFromResources<VerticalLayoutBlock>(RESOURCE_TOPIC_LAYOUT_PATH);
        m_children = new List<ILayoutBase>();

        // Añadimos todos los favoritos
        for (int i = 0; i < favorites.Count; i++)
        {
            this.AddFavorite(favorites[i], favActivitiesContainer);
        }
    }
}
