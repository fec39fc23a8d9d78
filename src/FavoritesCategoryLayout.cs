/*
 * Category layout variant for favorites that loads favorites-specific resource paths and builds
 * activities in Small view mode, so favorite tiles are 88% size. Its Setup runs from the base
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;

using EvleZa;

public class FavoritesCategoryLayout : CategoryLayout
{
    private const string RESOURCE_CATEGORY_LAYOUT_PATH = "Interface/Home/Layout/Favorites/Category";
    private const string RESOURCE_CATEGORY_ACTIVITIES_LAYOUT_PATH = "Interface/Home/Layout/Favorites/CategoryActivities";

    public FavoritesCategoryLayout(string categoryId, List<ActivityInterface> activities, Transform activitiesContainer, string activityPath)
        : base(categoryId, activities, activitiesContainer, activityPath)
    {

    }

    /// <summary>
    /// Same as the base, but Small mode shrinks the block. Hidden activities still return null.
    /// </summary>
    public override ILayoutBase AddActivity(ActivityInterface activity)
    {
        ActivityLayout iActivity = null;
        if (!activity.Hidden)
        {
            iActivity = new ActivityLayout(activity, ActivityLayout.ViewMode.Small);
            m_children.Add(iActivity);
            m_activitiesLayout.Add(iActivity.Layout);
        }

        return iActivity;
    }

    /// <summary>
    /// Repeats the base steps with this class's private constants, since the base Setup would load
    /// the base class's own paths.
    /// </summary>
    protected override void Setup(string categoryId, List<ActivityInterface> activities)
    {
        m_id = categoryId;
        m_children = new List<ILayoutBase>();
        m_layout = LayoutBlock.GetFromResources<VerticalLayoutBlock>(RESOURCE_CATEGORY_LAYOUT_PATH);

        m_activitiesLayout = LayoutBlock.GetFromResources<GridLayoutBlock>(RESOURCE_CATEGORY_ACTIVITIES_LAYOUT_PATH);

        m_layout.Add(m_activitiesLayout);

        for (int i = 0; i < activities.Count; i++)
        {
            this.AddActivity(activities[i]);
        }
    }
}
