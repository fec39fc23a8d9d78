/*
 * Keeps one fixed-size layout leaf per activity, keyed by activity ID, inside a horizontal block
 * whose spacing and direction come from the constructor. Adding, inserting and removing activities
 * edit those leaves. Lookups by ID search every leaf, while live tiles come only from the
 * visible-children map. When a tile is requested, it is taken from the pool under the container
 * with the activity and its current selection state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Horizontal row of kids' activity tiles. Visible tiles are KidsActivityController objects taken
/// from the pool with the "Activity" and "Selected" parameters.
/// </summary>
public class KidsCarouselLayout : ILayoutBase
{
    private string m_activityPath;
    private Vector2 m_itemSize;
    /// <summary>
    /// Asked with an activity ID whenever a tile is requested, so a reused pooled tile starts with
    /// the selection state of that moment.
    /// </summary>
    private Func<string, bool> m_isSelected;

    public KidsCarouselLayout(List<ActivityInterface> activities, Transform container, string activityPath, Vector2 itemSize, float space, bool inverse, Func<string, bool> isSelected)
    {
        m_childrenParent = container;
        m_activityPath = activityPath;
        m_itemSize = itemSize;
        m_isSelected = isSelected;

        // Space is the gap between tiles; inverse makes the row grow right to left.
        HorizontalLayoutBlock block = ScriptableObject.CreateInstance<HorizontalLayoutBlock>();
        block.space = space;
        block.inverse = inverse;
        m_layout = block;

        for (int i = 0; i < activities.Count; i++)
        {
            AddChild(new KidsActivityLayout(activities[i], m_itemSize));
        }
    }

    public void AddActivity(ActivityInterface activity)
    {
        AddChild(new KidsActivityLayout(activity, m_itemSize));
    }

    public void InsertActivity(int index, ActivityInterface activity)
    {
        InsertChild(index, new KidsActivityLayout(activity, m_itemSize));
    }

    public bool RemoveActivity(ActivityInterface activity)
    {
        // Matching is by ID only; when no child has that ID, nothing changes and false is
        // returned.
        ILayoutBase child = GetChildByID(activity.ID);
        if (child == null)
            return false;

        RemoveChild(child);
        return true;
    }

    public override ILayoutBase GetChildByID(string id)
    {
        // Returns the first child with that ID, or null when none matches.
        return m_children.Find(obj => obj.Id == id);
    }

    /// <summary>
    /// The live tile of an activity, or null while it is not visible.
    /// </summary>
    public override GameObject GetActivityItem(string activityID)
    {
        foreach (KeyValuePair<ILayoutBase, IPooleableObject> item in m_visibleChildren)
        {
            if (item.Key.Id == activityID)
                return item.Value.gameObject;
        }
        return null;
    }

    public List<KidsActivityController> GetVisibleTiles()
    {
        List<KidsActivityController> tiles = new List<KidsActivityController>();
        // Every pooled object here is cast to KidsActivityController, so another component type
        // would throw.
        foreach (IPooleableObject item in m_visibleChildren.Values)
        {
            tiles.Add((KidsActivityController)item);
        }
        return tiles;
    }

    public override void RefreshUI()
    {
        List<KidsActivityController> tiles = GetVisibleTiles();
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].RefreshUI();
        }
    }

    protected override GameObject RequestChildremItem(string childrenId)
    {
        // The activity is looked up again by ID, so the tile gets the instance the app controller
        // holds.
        ActivityInterface activity = AppController.GetInstance().GetActivity(childrenId);

        PoolMgr.ParamsObject paramsObj = new PoolMgr.ParamsObject();
        paramsObj.AddParam("Activity", activity);
        paramsObj.AddParam("Selected", m_isSelected(childrenId));

        GameObject tile = PoolMgr.GetInstance().GetPoolObject(m_activityPath, paramsObj, m_childrenParent);
        tile.name = string.Format("Activity {0} - {1}", activity.Name, activity.ID);

        return tile;
    }
}
