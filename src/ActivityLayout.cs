/*
 * Sizes the layout block of a single activity from its ButtonSize with a fixed base height of 200.
 * In Small view mode the width shrinks to 88% and the height keeps the same ratio, so the block
 * scales uniformly.
 */
using UnityEngine;

using EvleZa;

public class ActivityLayout : ILayoutBase
{
    private const string RESOURCE_ACTIVITY_LAYOUT_PATH = "Interface/Home/Layout/Activity";
    private const float WIDTH_SMALL = 267f;
    private const float WIDTH_MEDIUM = 413f;
    private const float WIDTH_BIG = 860f;
    private const float HEIGHT = 200f;

    private ActivityInterface m_activityData;
    private ViewMode m_viewMode;

    public ActivityLayout(ActivityInterface activityData, ViewMode viewMode = ViewMode.Regular)
    {
        m_activityData = activityData;
        m_viewMode = viewMode;
        Setup();
    }

    public enum ViewMode
    {
        Regular = 0,
        Small = 1
    };

    private void Setup()
    {
        // The activity ID becomes this layout's ID, which parent lookups such as GetChildByID and
        // GetActivityItem compare against.
        m_id = m_activityData.ID;
        m_layout = LayoutBlock.GetFromResources<LayoutBlock>(RESOURCE_ACTIVITY_LAYOUT_PATH);

        float width = GetWidth();
        float height = HEIGHT;
        // For a medium activity in Small mode, the width becomes 413 × 0.88 = 363.44 and the
        // height becomes 363.44 × 200 / 413 = 176.
        float ratio = height / width;

        if (m_viewMode == ViewMode.Small)
        {
            width *= 0.88f;
            height = width * ratio;
        }

        m_layout.Width = width;
        m_layout.Height = height;
    }

    /// <summary>
    /// Matching is case-sensitive. Any unlisted value, including null, falls back to WIDTH_SMALL.
    /// </summary>
    private float GetWidth()
    {
        float width = WIDTH_SMALL;
        switch (m_activityData.ButtonSize)
        {
            case "small":
                width = WIDTH_SMALL;
                break;

            case "medium":
                width = WIDTH_MEDIUM;
                break;

            case "big":
                width = WIDTH_BIG;
                break;
        }

        return width;
    }
}
