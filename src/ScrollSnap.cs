using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Vertical ScrollRect whose pages are the children of its content, page 0 at the top. When the
/// scroll slows down it snaps to the nearest page; onPageChange reports a new page and
/// onScrollStop the end of a snap.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollSnap : MonoBehaviour
{
    private const string SNAP_TWEEN_ID = "ScrollSnap";

    public float snapVelocity = 100f;
    public float snapDuration = 0.25f;

    public event Action onPageChange;
    public event Action onScrollStop;

    private ScrollRect m_scroll;
    private bool m_enabled = true;
    private bool m_snapping = false;
    private int m_currentPage = 0;

    // The scroll is taken at Awake: the home's content list can move the topic scroll before Init.
    private void Awake()
    {
        m_scroll = GetComponent<ScrollRect>();
    }

    public void Init()
    {
        m_scroll = GetComponent<ScrollRect>();
        m_currentPage = GetPageFromNormalizedValue(GetScrollNormalizedPosition());
    }

    public ScrollRect GetScroll()
    {
        return m_scroll;
    }

    /// <summary>
    /// The page a scripted move reached while disabled is taken as current without a page change.
    /// </summary>
    public void Enable()
    {
        m_enabled = true;
        if (m_scroll != null)
            m_currentPage = GetPageFromNormalizedValue(GetScrollNormalizedPosition());
    }

    /// <summary>
    /// While disabled, no snap runs and no page change is reported (a scripted move is running).
    /// </summary>
    public void Disable()
    {
        m_enabled = false;
        m_snapping = false;
        DOTween.Kill(SNAP_TWEEN_ID);
    }

    public int GetCurrentPage()
    {
        return m_currentPage;
    }

    public int GetPageCount()
    {
        return m_scroll.content != null ? m_scroll.content.childCount : 0;
    }

    /// <summary>
    /// Page 0 is at the top (1) and the last page at the bottom (0): with 5 pages, page 1 is 0.75.
    /// </summary>
    public float GetNormalizedValueFromPage(int page)
    {
        int count = GetPageCount();
        if (count <= 1)
            return 1f;
        return 1f - Mathf.Clamp(page, 0, count - 1) / (float)(count - 1);
    }

    public int GetPageFromNormalizedValue(float value)
    {
        int count = GetPageCount();
        if (count <= 1)
            return 0;
        return Mathf.Clamp(Mathf.RoundToInt((1f - value) * (count - 1)), 0, count - 1);
    }

    public float GetScrollNormalizedPosition()
    {
        return m_scroll.verticalNormalizedPosition;
    }

    public void SetScrollNormalizedPosition(float value)
    {
        m_scroll.verticalNormalizedPosition = value;
    }

    private void Update()
    {
        if (!m_enabled || m_scroll == null || GetPageCount() == 0)
            return;

        int page = GetPageFromNormalizedValue(GetScrollNormalizedPosition());
        if (page != m_currentPage)
        {
            m_currentPage = page;
            if (onPageChange != null)
                onPageChange();
        }

        bool moving = Mathf.Abs(m_scroll.velocity.y) >= snapVelocity || Input.GetMouseButton(0);
        if (!moving && !m_snapping && Mathf.Abs(GetScrollNormalizedPosition() - GetNormalizedValueFromPage(page)) > 0.001f)
        {
            Snap(page);
        }
    }

    private void Snap(int page)
    {
        m_snapping = true;
        m_scroll.velocity = Vector2.zero;
        float target = GetNormalizedValueFromPage(page);
        DOTween.Kill(SNAP_TWEEN_ID);
        DOTween.To(() => GetScrollNormalizedPosition(), x => SetScrollNormalizedPosition(x), target, snapDuration)
            .SetId(SNAP_TWEEN_ID)
            .OnComplete(delegate
            {
                m_snapping = false;
                if (onScrollStop != null)
                    onScrollStop();
            });
    }
}
