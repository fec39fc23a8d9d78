using UnityEngine;

/// <summary>
/// Carousel of the kids' history. Like the history it is newest first, drawn from right to left
/// (inverse), so "next" is the more recent item at index - 1.
/// </summary>
public class KidsHistoryCarousel : KidsActivitiesCarousel
{
    private void Awake()
    {
        inverse = true;
    }

    /// <summary>
    /// A new history entry goes in front, as in ActivityHistoryMgr.
    /// </summary>
    public override void AddItem(ActivityInterface item)
    {
        InsertItem(0, item);
    }

    public override void GoNext(bool animated = false)
    {
        GoTo(m_itemSelectedIndex - 1, animated);
    }

    public override void GoPrevious(bool animated = false)
    {
        GoTo(m_itemSelectedIndex + 1, animated);
    }

    public override ActivityInterface GetNextToSelectedItem()
    {
        return GetItem(GetCurrentItemIndex() - 1);
    }

    public override ActivityInterface GetPreviousToSelectedItem()
    {
        return GetItem(GetCurrentItemIndex() + 1);
    }
}
