/*
 * Lays out one category as a vertical block that contains a grid, with an ActivityLayout added to
 * the grid for each non-hidden activity. Visible activity items are pooled from m_activityPath
 * under the activities container. The constructor stores the container and path, then calls the
 * virtual Setup, which lets FavoritesCategoryLayout swap resource paths and view mode.
 */
using UnityEngine;
using System.Collections.Generic;

using EvleZa;

public class CategoryLayout : ILayoutBase
{
    private const string RESOURCE_CATEGORY_LAYOUT_PATH = "Interface/Home/Layout/Category";
    private const string RESOURCE_CATEGORY_ACTIVITIES_LAYOUT_PATH = "Interface/Home/Layout/CategoryActivities";

    /// <summary>
    /// Activity blocks live in this grid, not directly in m_layout, so removal must go through
    /// RemoveChild below.
    /// </summary>
    protected GridLayoutBlock m_activitiesLayout;
    protected string m_activityPath;

    public CategoryLayout(string categoryId, List<ActivityInterface> activities, Transform activitiesContainer, string activityPath) 
    {
        m_childrenParent = activitiesContainer;
        m_activityPath = activityPath;
        Setup(categoryId, activities);
    }

#region Public

    /// <summary>
    /// Hidden activities get no layout and the method returns null. Otherwise the layout joins both
    /// the children list and the grid.
    /// </summary>
    public virtual ILayoutBase AddActivity(ActivityInterface activity)
    {
        ActivityLayout iActivity = null;
        if (!activity.Hidden)
        {
            iActivity = new ActivityLayout(activity, ActivityLayout.ViewMode.Regular);
            m_children.Add(iActivity);
            m_activitiesLayout.Add(iActivity.Layout);
        }

        return iActivity;
    }

    /// <summary>
    /// The block is taken out of the grid before the base removal runs.
    /// </summary>
    public override void RemoveChild(ILayoutBase child)
    {
        m_activitiesLayout.Remove(child.Layout);
        base.RemoveChild(child);
    }

    /// <summary>
    /// Searches all children, visible or not, and returns the first match or null.
    /// </summary>
    public override ILayoutBase GetChildByID(string id)
    {
        ILayoutBase child = m_children.Find(obj => (obj.Id == id));
        return child;
    }

    /// <summary>
    /// Only children with a visible item are searched, so an off-screen activity yields null.
    /// </summary>
    public override GameObject GetActivityItem(string activityID)
    {
        foreach (var item in m_visibleChildren)
        {
            if (item.Key.Id == activityID)
                return (item.Value).gameObject;
        }

        return null;
    }

    /// <summary>
    /// Each visible item is expected to carry an ActivityItemController.
    /// </summary>
    public override void RefreshUI()
    {
        foreach (var item in m_visibleChildren.Values)
        {
            item.GetComponent<ActivityItemController>().RefreshUI();
        }
    }

#endregion

#region Protected

    protected override GameObject RequestChildremItem(string childrenId)
    {
        ActivityInterface activity = AppController.GetInstance().GetActivity(childrenId);

        PoolMgr.ParamsObject paramsObj = new PoolMgr.ParamsObject();
        paramsObj.AddParam("Activity", activity);

        // The pooled item is parented under the activities container, and the activity is passed
        // under the "Activity" key.
        GameObject prefab = PoolMgr.GetInstance().GetPoolObject(m_activityPath, paramsObj, m_childrenParent);
        prefab.name = string.Format("Activity {0} - {1}", activity.Name, activity.ID);

        return prefab;
    }

    protected virtual void Setup(string categoryId, List<ActivityInterface> activities)
    {
        m_id = categoryId;
        m_children = new List<ILayoutBase>();
        m_layout = LayoutBlock.GetFromResources<VerticalLayoutBlock>(RESOURCE_CATEGORY_LAYOUT_PATH);

        m_activitiesLayout = LayoutBlock.GetFromResources<GridLayoutBlock>(RESOURCE_CATEGORY_ACTIVITIES_LAYOUT_PATH);

        // The grid is nested inside the category's vertical block.
        m_layout.Add(m_activitiesLayout);

        for (int i = 0; i < activities.Count; i++)
        {
            this.AddActivity(activities[i]);
        }
    }

#endregion
}
