/*
 * Inspector references that DiskItemController reads to draw one downloaded-content row: the
 * background, the icon size and lazy-loaded image, the remaining-progress bar, the file-size label
 * and the canvas group used to fade and hide it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiskItemComponents : MonoBehaviour
{
    [Header("item")]
    public Image background;
    public LayoutElement itemLayoutElement;
    public RectTransform itemRect;
    public CanvasGroup itemCanvasGroup;

    [Header("Icon")]
    public Image icon;
    public RectTransform iconRect;

    [Header("Loading bar")]
    public Image loadingBar;

    [Header("File size")]
    public GameObject fileSizeContainer;
    public Text fileSizeText;

    [Header("Lazy loading")]
    public LazyloadingComponent lazyIcon;
}
