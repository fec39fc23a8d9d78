/*
 * Shows the new-content gift popup on a schedule and plays its animation. TryOpen reads two counts
 * from the remote config and checks them against a call counter kept in PlayerPrefs. When the
 * popup is due, it instantiates the prefab into the static instance, and Init pre-creates hidden
 * stars and one icon per new activity. OpenGift starts the gift animation. Explode runs the Throw
 * coroutine: stars and icons fly out, the gift hides, the icons settle in a row, then the content
 * shrinks and Close destroys the popup and clears instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Model;
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;

public class NewContentController : MonoBehaviour
{
    private const string RESOURCE_PREFAB_POPUP = "UI/UI - New Content";
    private const string PLAYERPREF_KEY_OPEN_TRIES = "NEW-CONTENT-OPEN-TRIES";
    private const string FEATURE_NEW_CONTENT = "newContent";
    private const string FEATURE_KEY_MIN_TIMES_TO_SHOW = "minTimesToShow";
    private const string FEATURE_KEY_TIMES_TO_SHOW = "timesToShow";

    /// <summary>
    /// Defaults used until FetchFromConfig finds the feature. Being static, any fetched values stay
    /// in place for later calls.
    /// </summary>
    private static int m_MIN_TIMES_TO_SHOW = 1;
    private static int m_TIMES_TO_SHOW = 1;

    public static int MIN_TIMES_TO_SHOW
    {
        get
        {
            return m_MIN_TIMES_TO_SHOW;
        }
    }

    public static int TIMES_TO_SHOW
    {
        get
        {
            return m_TIMES_TO_SHOW;
        }
    }

    public static NewContentController instance;

    [Header("Content")]
    public GameObject content;
    public Button giftButton;

    [Header("Gift")]
    public Animator giftAnimator;

    [Header("Star")]
    public NewContentStar[] starPrefabs;
    public Transform starsParent;
    public RectTransform initialStarPosition;

    [Header("Activity")]
    public NewContentActivity activityPrefab;
    public Transform activitiesParent;
    public RectTransform initialActivityPosition;
    public RectTransform placeArea;

    [Header("Star Conf")]
    public int starCount = 30;
    public Vector2 starThrowDelay = new Vector2(0f, .1f);
    public Vector2 starThrowForce = new Vector2(120f, 190f);
    public Vector2 starThrowAngle = new Vector2(-40, 40);
    public Vector2 starExplosionDelay = new Vector2(1f, 1.5f);
    public Vector2 starScale = new Vector2(.4f, 1.25f);
    public Vector2 starAngularVel = new Vector2(-40, 40);
    public Vector2 starDamping = new Vector2(1, 1);

    [Header("Activity Conf")]
    public float activitiesStartThrowDelay = 2f;
    public float activitiesStartPlacing = 1f;
    public float activitiesPlaceDelay = .3f;
    public Vector2 activityThrowDelay = new Vector2(.2f, .5f);
    public Vector2 activityThrowForce = new Vector2(120f, 190f);
    public Vector2 activityThrowAngle = new Vector2(-40, 40);
    public Vector2 activityAngularVel = new Vector2(-40, 40);

    public float giftHideDelay = 2f;
    public float hideDelay = 3;
    public float hideTime = .6f;

    private List<NewContentStar> stars;
    private List<NewContentActivity> activities;

    public static bool TryOpen(List<ActivityInterface> newActivities)
    {
        bool open = false;

        FetchFromConfig();

        // The counter holds the number of earlier calls, because it is incremented only after the
        // check.
        int count = PlayerPrefs.GetInt(PLAYERPREF_KEY_OPEN_TRIES, 0);

        // For example, with min 3 and times 2, the calls with counts 0–2 stay closed, count 3
        // opens ((3-3)%2=0), 4 does not, and 5 opens. With the defaults 1 and 1, every call from
        // the second one on opens.
        open = count >= MIN_TIMES_TO_SHOW && (count - MIN_TIMES_TO_SHOW) % TIMES_TO_SHOW == 0;

        if (open)
            Open(newActivities);

        // Written on every call, whether or not the popup opened.
        PlayerPrefs.SetInt(PLAYERPREF_KEY_OPEN_TRIES, count + 1);
        return open;
    }

    private static void Open(List<ActivityInterface> newActivities)
    {
        // An existing popup is only reactivated. newActivities is then ignored, and no Init,
        // analytics event or popup-name change happens.
        if (instance != null)
        {
            instance.gameObject.SetActive(true);
            return;
        }

        NewContentController newContentPrefab = ResourcesMgr.instance.LoadFromResources<NewContentController>(RESOURCE_PREFAB_POPUP);

        instance = Instantiate(newContentPrefab);
        instance.Init(newActivities);

        Belsadex.Bravetor.Analytics.Events.NewContent.SendNewContentEnter();

        UIMgr.GetInstance().CurrentPopup = UIPopupName.NewContent;
    }

    private static void FetchFromConfig()
    {
        JSON feature = ConfigJSONReader.getFeature(FEATURE_NEW_CONTENT);

        if (feature != null)
        {
            // The fallback 1 matches the field defaults. A missing feature leaves the previous
            // values untouched.
            m_MIN_TIMES_TO_SHOW = feature.ToInt(FEATURE_KEY_MIN_TIMES_TO_SHOW, 1);
            m_TIMES_TO_SHOW = feature.ToInt(FEATURE_KEY_TIMES_TO_SHOW, 1);
        }
    }

    /// <summary>
    /// Clearing instance makes the next Open build a fresh popup. ClosePopup runs even when no
    /// popup exists.
    /// </summary>
    public static void Close()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
        UIMgr.GetInstance().ClosePopup();
    }

    public void Init(List<ActivityInterface> newActivities)
    {
        // A prefab cannot reference the scene camera, so the Canvas gets Camera.main at runtime.
        GetComponent<Canvas>().worldCamera = Camera.main;

        stars = new List<NewContentStar>();

        // Every star and icon is created up front. Each stays inactive until its Throw call.
        for (int i = 0; i < starCount; i++)
        {
            stars.Add(CreateStar());
        }

        activities = new List<NewContentActivity>();
        // One icon is created per entry, and the same order later sets each icon's slot in
        // PlaceActivities.
        for (int i = 0; i < newActivities.Count; i++)
        {
            activities.Add(CreateActivity(newActivities[i]));
        }
    }

    public void OpenGift()
    {
        // Disabled first so further taps cannot retrigger the animation and sound.
        giftButton.interactable = false;
        giftAnimator.SetTrigger("Open");
        AudioEngine.Sound("NewContent/Boxshake").SetFormat(AudioFormat.mp3).Play();
    }

    public void Explode()
    {
        AudioEngine.Sound("NewContent/OpenGift").SetFormat(AudioFormat.wav).Play();

        StartCoroutine(Throw());
    }

    private IEnumerator Throw()
    {
        // Stars are thrown without waiting for them; only the activity throws gate the rest of the
        // sequence.
        StartCoroutine(ThrowStars());
        yield return StartCoroutine(ThrowActivities());
        yield return new WaitForSeconds(giftHideDelay);

        // Sets the gift's "Hide" trigger; the icons are placed afterwards, wherever they have
        // flown or fallen.
        giftAnimator.SetTrigger("Hide");

        // Placing also reactivates icons that FixedUpdate hid after they fell.
        yield return StartCoroutine(PlaceActivities());
        yield return new WaitForSeconds(hideDelay);
        HideAll();
    }

    private IEnumerator ThrowStars()
    {
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].Throw(starThrowAngle, starThrowForce, starAngularVel, starExplosionDelay, starDamping);
            // Each star waits a random 0–0.1 s by default before the next one, so 30 stars leave
            // over about 1.5 s on average.
            yield return new WaitForSeconds(UnityEngine.Random.Range(starThrowDelay.x, starThrowDelay.y));
        }
    }

    private IEnumerator ThrowActivities()
    {
        // The default 2 s head start lets the stars burst out before any icon.
        yield return new WaitForSeconds(activitiesStartThrowDelay);
        for (int i = 0; i < activities.Count; i++)
        {
            activities[i].Throw(activityThrowAngle, activityThrowForce, activityAngularVel);
            yield return new WaitForSeconds(UnityEngine.Random.Range(activityThrowDelay.x, activityThrowDelay.y));
        }
    }

    private IEnumerator PlaceActivities()
    {
        // The width is split into Count+1 equal gaps, so the icons sit evenly with a margin at
        // each end. For example, a 600-wide area with 2 icons gives 200.
        float partialWidth = placeArea.rect.size.x / (activities.Count + 1);

        yield return new WaitForSeconds(activitiesStartPlacing);
        for (int i = 0; i < activities.Count; i++)
        {
            // x is measured from the rect's left edge in its local space. With a centred pivot
            // that edge is -300, giving x = -100 and 100. y comes from the area's anchored
            // position.
            Vector2 pos = new Vector2(partialWidth * (i + 1) + placeArea.rect.position.x, placeArea.anchoredPosition.y);
            activities[i].Place(pos);

            AudioEngine.Sound("NewContent/ActivityPop").SetFormat(AudioFormat.mp3).Play();

            yield return new WaitForSeconds(activitiesPlaceDelay);
        }
    }

    private void HideAll()
    {
        AudioEngine.Sound("NewContent/Implosion").SetFormat(AudioFormat.mp3).Play();

        // Only content shrinks. OnComplete then calls Close, which destroys the whole popup
        // object.
        content.transform.DOScale(0, hideTime).SetEase(Ease.InBack).OnComplete(OnHideComplete);
    }

    private void OnHideComplete()
    {
        Close();
    }

    private NewContentStar CreateStar()
    {
        // Random.Range with ints excludes the upper bound, so any prefab in the array can be
        // picked.
        NewContentStar star = Instantiate(starPrefabs[UnityEngine.Random.Range(0, starPrefabs.Length)]);
        star.Setup(starsParent, initialStarPosition, starScale);
        return star;
    }

    private NewContentActivity CreateActivity(ActivityInterface activity)
    {
        NewContentActivity newActivity = Instantiate(activityPrefab);
        newActivity.Setup(activitiesParent, initialActivityPosition, activity);
        return newActivity;
    }
}
