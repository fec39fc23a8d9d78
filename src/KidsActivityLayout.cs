using UnityEngine;

/// <summary>
/// Leaf layout of one tile in a kids' home carousel; every tile has the carousel's item size.
/// </summary>
public class KidsActivityLayout : ILayoutBase
{
    public KidsActivityLayout(ActivityInterface activity, Vector2 size)
    {
        m_id = activity.ID;
        m_layout = ScriptableObject.CreateInstance<LayoutBlock>();
        m_layout.Width = size.x;
        m_layout.Height = size.y;
    }
}
