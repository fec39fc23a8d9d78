/*
 * Holds the inspector-set references for one activity item: its images, layout, canvas groups,
 * button, lazy-loaded icon and loading bar, and its favorite, download, spinner and offline nodes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivityItemComponents : MonoBehaviour
{
    public Image background;
    public Image icon;
    public LayoutElement itemLayoutElement;
    
    public RectTransform itemRect;
    public CanvasGroup canvasGroup;
    
    public Button button;

    public LazyloadingComponent lazyIcon;
    public Image loadingBar;

    [Header("Gift")]
    public CanvasGroup giftGroup;

    [Header("Type")]
    public Image statusImage;

    [Header("Favorite")]
    public Image favoriteFullIcon;
    public CanvasGroup favoriteNode;
    public GameObject favoriteParticlesNode;
    [Header("Icons")]
    public Sprite interactableIcon;
    public Sprite videoIcon;
    public Sprite audiobookIcon;

    [Header("Spinner download")]
    public GameObject spinnerDownloading;

    [Header("Download")]
    public CanvasGroup downloadButton;

    [Header("Offline")]
    public Image offlineOverlay;
}
