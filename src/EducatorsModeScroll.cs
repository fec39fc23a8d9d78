/*
 * Converts a drag's vertical pointer delta to canvas units, caching the Canvas scale once: delta
 * 30 at scale 1.5 gives 20.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using EvleZa;

public class EducatorsModeScroll : ScrollListener
{
    protected override void OnDragMovement(PointerEventData data)
    {
        if (m_fScaleFactor == 0f)
        {
            m_fScaleFactor = GetComponentInParent<Canvas>().scaleFactor;
        }

        m_movement = (data.delta.y / m_fScaleFactor);
    }
}
