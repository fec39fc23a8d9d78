/*
 * Sets up one subject button from a TopicMgr: its colour, its localized title and the icon URL
 * handed to the lazy loader. As a ScrollNotifyVisible child, it hides itself and its lazy icon
 * while outside the viewport and shows them again when back in view. Init must run before
 * SetSelected, which reads topic's colours.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One subject button in the educators' topic scroll. Off screen its icon is released by the lazy
/// loader and loaded again when it comes back into view.
/// </summary>
public class TopicItemController : MonoBehaviour, ScrollNotifyVisible.ScrollChild
{
    public Image background;
    public Image icon;
    public Text title;
    public LazyloadingComponent lazyIcon;
    public GameObject selectedNode;
    public CanvasGroup canvasGroup;

    [HideInInspector]
    public TopicMgr topic;

    public void Init(TopicMgr topic)
    {
        this.topic = topic;

        if (background != null)
            background.color = topic.PrimaryColor;
        if (title != null)
            title.text = Localization.GetText(topic.KeyTranslate);
        if (lazyIcon != null)
            lazyIcon.Setup(topic.IconURL, icon);

        SetSelected(false);
    }

    /// <summary>
    /// Needs topic set by Init whenever background is assigned; it swaps PrimaryColor and
    /// SecondaryColor.
    /// </summary>
    public void SetSelected(bool selected)
    {
        if (selectedNode != null)
            selectedNode.SetActive(selected);
        if (background != null)
            background.color = selected ? topic.SecondaryColor : topic.PrimaryColor;
    }

    #region Scroll Notify

    public void OnVisible()
    {
        if (canvasGroup != null)
            canvasGroup.alpha = 1f;
        if (lazyIcon != null)
            lazyIcon.Enable();
    }

    public void OnInvisible()
    {
        if (canvasGroup != null)
            canvasGroup.alpha = 0f;
        if (lazyIcon != null)
            lazyIcon.Disable();
    }

    /// <summary>
    /// ScrollNotifyVisible counts a null result as never visible.
    /// </summary>
    public RectTransform GetRectTransform()
    {
        return GetComponent<RectTransform>();
    }

    #endregion
}
