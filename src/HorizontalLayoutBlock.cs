/*
 * Places children in one row, each offset by the widths and spacing of the ones before it, and
 * sets Width to their total. Child edits call RefreshSize, which caches each offset in
 * childPositions and then refreshes the parent. GetPositionForChild adds the cached offset to this
 * block's Position.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class HorizontalLayoutBlock : LayoutBlock
{
    public float space;

    public List<LayoutBlock> childs;
    /// <summary>
    /// Offsets are relative to this block's Position, and only x is ever nonzero.
    /// </summary>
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
        if (childs.Contains(child))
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
    /// Spacing goes only between children: widths 30 and 50 with space 10 give Width 90.
    /// </summary>
    public override void RefreshSize()
    {
        float calculatedWidth = 0f;
        for (int i = 0; i < childs.Count; i++)
        {
            //X
            calculatedWidth += childs[i].Width;
            if (i < childs.Count - 1)
            {
                calculatedWidth += space;
            }

            if (!inverse)
                CalculatePositionForChild(childs[i]);
        }
        
        Width = calculatedWidth;

        // With inverse set, offsets are computed in a second pass after Width is assigned.
        if(inverse)
        {
            for (int i = 0; i < childs.Count; i++)
            {
                CalculatePositionForChild(childs[i]);
            }
        }

        if (m_parent != null)
            m_parent.RefreshSize();
    }

    private Vector2 CalculatePositionForChild(LayoutBlock child)
    {
        Vector2 result = new Vector2();
        if (childs.Contains(child))
        {
            float x = 0f;
            for (int i = childs.IndexOf(child), j = 0; j < i; j++)
            {
                x += childs[j].Width + space;
            }

            // With inverse, x is measured to the child's right edge going left. For widths 30 and
            // 50 with space 10 the offsets are -30 and -40 - 50 = -90; without inverse they are 0
            // and 40.
            if (inverse)
                result.x = -x - child.Width;
            else
                result.x += x;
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
