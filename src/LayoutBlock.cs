/*
 * Describes one rectangle in the layout tree: a stored position and size, padding around the size,
 * and a parent link. A block's world Position is its own padded offset combined with what the
 * parent reports through GetPositionForChild, so positions resolve by walking up the parents on
 * every read. The base block takes no children; the grid, horizontal and vertical blocks override
 * Add, Remove, Insert, GetPositionForChild and RefreshSize.
 */
using UnityEngine;

[CreateAssetMenu]
public class LayoutBlock : ScriptableObject
{
    [System.Serializable]
    public struct Padding
    {
        public float left;
        public float right;
        public float top;
        public float bottom;

        public Padding(float left, float right, float top, float bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    protected LayoutBlock m_parent;
    [SerializeField]
    protected Vector2 m_position;
    [SerializeField]
    protected Vector2 m_size;
    [SerializeField]
    protected Padding m_padding;
    
    public bool inverse;

    /// <summary>
    /// The getter includes padding but the setter writes the unpadded size: with left and right
    /// padding of 5, setting Width to 100 reads back 110. Unlike Size, it does not refresh the
    /// parent.
    /// </summary>
    public float Width
    {
        get
        {
            return m_padding.left + m_size.x + m_padding.right;
        }
        set
        {
            m_size = new Vector2(value, m_size.y);
        }
    }
    public float InnerWidth
    {
        get
        {
            return m_size.x;
        }
    }

    public float Height
    {
        get
        {
            return m_padding.top + m_size.y + m_padding.bottom;
        }
        set
        {
            m_size = new Vector2(m_size.x, value);
        }
    }
    public float InnerHeight
    {
        get
        {
            return m_size.y;
        }
    }
    public Vector2 Size
    {
        get
        {
            return new Vector2(Width, Height);
        }
        set
        {
            m_size = value;
            if (m_parent != null)
                m_parent.RefreshSize();
        }
    }
    public Vector2 InnerSize
    {
        get
        {
            return new Vector2(InnerWidth, InnerHeight);
        }
    }

    public float X
    {
        get
        {
            return Position.x;
        }
        set
        {
            m_position = new Vector2(value, m_position.y);
        }
    }

    public float Y
    {
        get
        {
            return Position.y;
        }
        set
        {
            m_position = new Vector2(m_position.x, value);
        }
    }

    /// <summary>
    /// y always subtracts top padding because y grows negative downward; with inverse, x subtracts
    /// left padding instead of adding it.
    /// </summary>
    public Vector2 RelativePosition
    {
        get
        {
            if(inverse)
                return new Vector2(m_position.x - m_padding.left, m_position.y - m_padding.top);

            return new Vector2(m_position.x + m_padding.left, m_position.y - m_padding.top);
        }
    }

    /// <summary>
    /// With inverse, the parent's position is subtracted rather than added: own (10, 0) and parent
    /// (50, -20) give (-40, 20) instead of (60, -20).
    /// </summary>
    public Vector2 Position
    {
        get
        {
            if (inverse)
                return RelativePosition - ParentPosition;

            return RelativePosition + ParentPosition;
        }
        set
        {
            m_position = value;
        }
    }

    public Vector2 ParentPosition
    {
        get
        {
            return m_parent != null ? m_parent.GetPositionForChild(this) : Vector2.zero;
        }
    }

    public Rect Rect
    {
        get
        {
            // y is negated so Rect works in y-down space for the overlap tests against visible
            // zones.
            return new Rect(new Vector2(Position.x, -Position.y), Size);
        }
    }

    public LayoutBlock Parent
    {
        get
        {
            return m_parent;
        }
        set
        {
            m_parent = value;
        }
    }

    public LayoutBlock()
    {
    }

    public LayoutBlock(Vector2 position, Vector2 size, Padding padding = new Padding(), LayoutBlock parent = null)
    {
        m_position = position;
        m_size = size;
        m_padding = padding;
        m_parent = parent;
    }

    public virtual void Add(LayoutBlock child) { }
    public virtual void Remove(LayoutBlock child) { }
    public virtual void Insert(int index, LayoutBlock child) { }

    public static T GetFromResources<T> (string path) where T : LayoutBlock
    {
        // Instantiate returns a copy, so edits to the block leave the loaded asset unchanged.
        return Instantiate(Resources.Load<T>(path));
    }

    public virtual Vector2 GetPositionForChild(LayoutBlock childLayout)
    {
        return this.Position;
    }

    public virtual void RefreshSize() { }
}
