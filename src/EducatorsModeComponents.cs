/*
 * Holds Inspector-assigned references for the educators home screen: topic and activity prefabs,
 * the home canvas, the topic scroll with its selection visuals, the content and favorites scroll
 * layouts, the favorites panel with its animation and empty icon, the offline image and
 * lkLiveButton. It has no behaviour of its own; other scripts read these fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class EducatorsModeComponents : MonoBehaviour
{
    [Header("Prefabs")]
    public GameObject topicPrefab;
    public GameObject activityPrefab;
    [Header("Canvases")]
    public Canvas homeCanvas;
    [Header("Content")]
    public Transform topicsParent;
    [Header("Top Bar")]
    public Text topBarTitle;
    [Header("Topics Scroll")]
    public ScrollSnap topicScrollSnap;
    public Image selectedBackground;
    public GameObject selectedMarker;
    public ScrollNotifyVisible topicScrollNotifyVisible;
    public ActivitiesScrollLayout contentScroll;
    public FavoritesScrollLayout favoritesScroll;
    [Header("Offline")]
    public GameObject offlineImage;
    [Header("Favorites")]
    public GameObject favoritesIconNode;
    public GameObject favoritesParent;
    public Animation favoritesAnimation;
    public GameObject favoritesEmptyIcon;
    [Header("Content")]
    public GameObject favoritesNode;
    public GameObject contentNode;
    [Header("Background")]
    public Color defaultSelectedBackgroundColor;
    [Header("Bravetor Live")]
    public GameObject lkLiveButton;
}
