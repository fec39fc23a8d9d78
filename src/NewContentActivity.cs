/*
 * Throws and places the icon of one new activity inside the new-content popup. Setup caches the
 * Rigidbody2D and RectTransform, places the object at a random x in the start area, starts loading
 * its icon and leaves it inactive. Throw then shows it and launches it with a random impulse and
 * spin. Place later stops the physics and pops it into a fixed slot. Setup must run first, because
 * the other methods use the cached components.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belsadex.Bravetor.Core.Audio;
using DG.Tweening;

public class NewContentActivity : MonoBehaviour
{
    /// <summary>
    /// A downward speed above 30 units per second makes FixedUpdate deactivate the icon, so it
    /// hides once it has fallen off screen.
    /// </summary>
    private const float VELOCITY_TO_DESTROY = -30f;
    [Header("Lazy loading")]
    public LazyloadingComponent lazyLoading;
    public Image lazyIcon;

    private Rigidbody2D m_rigidbody2D;
    private RectTransform m_rectTransform;
    private ActivityInterface m_activity;

    public void Setup(Transform parent, RectTransform startArea, ActivityInterface activity)
    {
        m_rigidbody2D = GetComponent<Rigidbody2D>();
        m_rectTransform = GetComponent<RectTransform>();
        m_activity = activity;

        transform.SetParent(parent, false);
        // dist is half the area's width, and the offset is drawn from ±dist/2, so icons spawn over
        // the middle half of the area. For example, a 200-wide area gives offsets in [-50, 50].
        float dist = startArea.sizeDelta.x / 2f;
        Vector2 pos = new Vector2(startArea.anchoredPosition.x + UnityEngine.Random.Range(-dist / 2f, dist / 2f), startArea.anchoredPosition.y);
        m_rectTransform.anchoredPosition = pos;

        lazyLoading.Setup(activity.IconURL, lazyIcon);
        lazyLoading.Load();

        gameObject.SetActive(false);
    }

    public void Throw(Vector2 throwAngleRange, Vector2 forceRange, Vector2 angularVelocityRange)
    {
        gameObject.SetActive(true);
        // The 90 added degrees make the range relative to straight up. A range of (-40, 40) gives
        // 50–130°, so the launch direction always points upward.
        float angle = UnityEngine.Random.Range(throwAngleRange.x, throwAngleRange.y) + 90f;
        Vector2 v = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        // Place leaves the body kinematic, so it is made dynamic again before the impulse can act.
        m_rigidbody2D.isKinematic = false;
        m_rigidbody2D.AddForce(v * UnityEngine.Random.Range(forceRange.x, forceRange.y), ForceMode2D.Impulse);
        m_rigidbody2D.angularVelocity = UnityEngine.Random.Range(angularVelocityRange.x, angularVelocityRange.y);
    }

    public void Place(Vector2 pos)
    {
        // Kinematic with zeroed velocities, so gravity and the earlier throw stop moving it while
        // the tweens run.
        m_rigidbody2D.isKinematic = true;
        m_rigidbody2D.velocity = Vector2.zero;
        m_rigidbody2D.angularVelocity = 0f;
        gameObject.SetActive(true);
        m_rectTransform.anchoredPosition = pos;
        m_rectTransform.localEulerAngles = Vector3.zero;
        // It starts from zero scale and grows with an overshoot while spinning four full turns,
        // both over 0.75 s.
        m_rectTransform.localScale = Vector3.zero;
        m_rectTransform.DOScale(1, .75f).SetEase(Ease.OutBack);
        m_rectTransform.DORotate(new Vector3(0, 0, 360f * 4), .75f, RotateMode.FastBeyond360).SetEase(Ease.OutSine);
    }

    void FixedUpdate()
    {
        if (m_rigidbody2D.velocity.y < VELOCITY_TO_DESTROY)
        {
            gameObject.SetActive(false);
        }
    }
}
