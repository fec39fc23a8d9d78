/*
 * Animates one decorative star for the new-content popup. Setup caches components, places the star
 * over the middle half of the start area, gives it a random uniform scale and hides it. Throw
 * shows the star, launches it upward with a random impulse and spin, and starts Explode. Explode
 * waits a random delay, then applies a random drag and fires the animator's "Explode" trigger.
 * Setup must run before Throw, since Throw uses the cached components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewContentStar : MonoBehaviour
{
    private Rigidbody2D m_rigidbody2D;
    private RectTransform m_rectTransform;
    private Animator m_animator;

    private float m_explosionDelay;
    private Vector2 m_dampingRange;

    private void Awake()
    {

    }

    public void Setup(Transform parent, RectTransform startArea, Vector2 scaleRange)
    {
        m_rigidbody2D = GetComponent<Rigidbody2D>();
        m_rectTransform = GetComponent<RectTransform>();
        m_animator = GetComponent<Animator>();
        transform.SetParent(parent, false);
        float dist = startArea.sizeDelta.x / 2f;
        // The offset spans ±a quarter of the area's width, as it does for activity icons.
        Vector2 pos = new Vector2(startArea.anchoredPosition.x + UnityEngine.Random.Range(-dist/2f, dist/2f), startArea.anchoredPosition.y);
        m_rectTransform.anchoredPosition = pos;
        // A single random factor is used for all axes, so stars vary in size without distortion,
        // from 0.4 to 1.25 by default.
        m_rectTransform.localScale = Vector2.one * UnityEngine.Random.Range(scaleRange.x, scaleRange.y);
        gameObject.SetActive(false);
    }

    public void Throw(Vector2 throwAngleRange, Vector2 forceRange, Vector2 angularVelocityRange, Vector2 explosionDelayRange, Vector2 dampingRange)
    {
        gameObject.SetActive(true);
        float angle = UnityEngine.Random.Range(throwAngleRange.x, throwAngleRange.y) + 90f;
        Vector2 v = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        m_rigidbody2D.AddForce(v * UnityEngine.Random.Range(forceRange.x, forceRange.y), ForceMode2D.Impulse);
        m_rigidbody2D.angularVelocity = UnityEngine.Random.Range(angularVelocityRange.x, angularVelocityRange.y);
        // Both values are stored because the coroutine reads them only after its wait.
        m_dampingRange = dampingRange;
        m_explosionDelay = UnityEngine.Random.Range(explosionDelayRange.x, explosionDelayRange.y);
        StartCoroutine(Explode());
    }

    private IEnumerator Explode()
    {
        yield return new WaitForSeconds(m_explosionDelay);
        // Drag applies only once the delay ends, so the star flies freely first. With the default
        // (1, 1), the drag is exactly 1.
        m_rigidbody2D.drag = UnityEngine.Random.Range(m_dampingRange.x, m_dampingRange.y); ;
        m_animator.SetTrigger("Explode");
    }
}
