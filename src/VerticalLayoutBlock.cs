/*
 * Stacks children top to bottom, each offset down by the heights and spacing of those above it,
 * and sets Height to the stack's total. Child edits call RefreshSize, which recomputes and caches
 * every offset and then refreshes the parent so ancestors resize.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class VerticalLayoutBlock : LayoutBlock
{
    public float space;
    
    public List<LayoutBlock> childs;
    public Dictionary<LayoutBlock, Vector2> childPositions;

    private void Awake()
    {
        childs = new List<LayoutBlock>();
        childPositions = new Dictionary<LayoutBlock, Vector2>();
    }

    public override Vector2 GetPositionForChild(LayoutBlock child)
    {
        //Strange case... may be child no exists...
        Vector2 result = this.Position;
        // The cached offset is relative; this block's Position is added to give the child's
        // origin.
        if (childPositions.ContainsKey(child))
        {
            result += childPositions[child];
        }
        else
        {
            result += CalculatePositionForChild(child);
        }
        return result;
    }
    
    public override void Add(LayoutBlock child)
    {
        if (!childs.Contains(child))
        {
            childs.Add(child);
            child.Parent = this;
            RefreshSize();
        }
    }

    public override void Remove(LayoutBlock child)
    {
        if(childs.Contains(child))
        {
            childs.Remove(child);
            childPositions.Remove(child);
            child.Parent = null;
            RefreshSize();
        }
    }

    public override void Insert(int index, LayoutBlock child)
    {
        if (!childs.Contains(child))
        {
            childs.Insert(index, child);
            child.Parent = this;
            RefreshSize();
        }
    }

    /// <summary>
    /// Heights 20 and 30 with space 5 give Height 55. Spacing is added only between children, so a
    /// single child gives just its own height.
    /// </summary>
    public override void RefreshSize()
    {
        float calculatedHeight = 0f;
        for (int i = 0; i < childs.Count; i++)
        {
            calculatedHeight += childs[i].Height;
            if (i < childs.Count - 1)
            {
                calculatedHeight += space;
            }

            CalculatePositionForChild(childs[i]);            
        }
        
        Height = calculatedHeight;
        
        if(m_parent != null)
            m_parent.RefreshSize();
    }

    /// <summary>
    /// Offsets go negative downward: with the heights above, the second child sits at y = -25. Only
    /// y is set, and a block not in childs gets a zero offset that is still cached.
    /// </summary>
    private Vector2 CalculatePositionForChild(LayoutBlock child)
    {
        Vector2 result = new Vector2();
        if (childs.Contains(child))
        {
            float y = 0f;
            for (int i = childs.IndexOf(child), j = 0; j < i; j++)
            {
                y += childs[j].Height + space;
            }

            result.y -= y;
        }

        if (childPositions.ContainsKey(child))
        {
            childPositions[child] = result;
        }
        else
        {
            childPositions.Add(child, result);
        }

        return result;
    }
}
