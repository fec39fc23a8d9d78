/*
 * Lays out child blocks left to right and wraps to a new row when the next child would pass this
 * block's Width, then grows Height to fit all rows. Add, Remove and Insert edit childs and call
 * RefreshSize. RefreshSize recomputes each child's offset into childPositions and then refreshes
 * the parent, so a change climbs up the tree. GetPositionForChild adds a cached offset to this
 * block's Position to give the child its origin.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class GridLayoutBlock : LayoutBlock
{
    public float spaceX;
    public float spaceY;

    /// <summary>
    /// Order here is layout order; offsets in childPositions are relative to this block's Position,
    /// with y going negative downward.
    /// </summary>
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
        // A child with no cached offset has it computed and cached on the spot.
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
    /// Example with Width 100, spaceX 10, spaceY 5 and children 40x20, 40x30, 40x25: the first two
    /// fit (x reaches 100), and the third wraps to y = -(30 + 5) = -35, so Height = 35 + 25 = 60.
    /// Only Height is written; Width is read as the wrap limit.
    /// </summary>
    public override void RefreshSize()
    {
        float x = 0f;
        float y = 0f;
        float internalHeight = 0f;
        float rowHeight = 0f;
        for (int i = 0; i < childs.Count; i++)
        {
            //X
            if (x + childs[i].Width > this.Width)
            {
                x = 0f;
                y -= rowHeight + spaceY;
                rowHeight = 0f;
            }

            // Height covers the tallest child of the current row, so a taller child earlier in
            // the row is counted.
            rowHeight = Mathf.Max(rowHeight, childs[i].Height);
            internalHeight = Mathf.Abs(y) + rowHeight;

            x += childs[i].Width + spaceX;

            CalculatePositionForChild(childs[i]);
        }

        Height = internalHeight;

        if(m_parent != null)
            m_parent.RefreshSize();
    }

    /// <summary>
    /// Replays the wrap rule over every earlier child to find this one's offset, so a full
    /// RefreshSize costs time quadratic in the child count. A block not in childs gets a zero
    /// offset, and that offset is still cached.
    /// </summary>
    private Vector2 CalculatePositionForChild(LayoutBlock child)
    {
        Vector2 result = new Vector2();
        if (childs.Contains(child))
        {
            float x = 0f;
            float y = 0f;
            float rowHeight = 0f;
            // Wraps against Width the same way RefreshSize does, so both place row breaks in the
            // same spots.
            for (int i = childs.IndexOf(child), j = 0; j < i; j++)
            {
                LayoutBlock l = childs[j];

                if (x + l.Width > this.Width)
                {
                    x = 0f;
                    y -= rowHeight + spaceY;
                    rowHeight = 0f;
                }
                rowHeight = Mathf.Max(rowHeight, l.Height);
                x += l.Width + spaceX;
            }

            if (x + child.Width > this.Width)
            {
                x = 0f;
                y -= rowHeight + spaceY;
            }

            result += new Vector2(x, y);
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
