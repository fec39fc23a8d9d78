using UnityEngine;
using DG.Tweening;

/// <summary>
/// One eye of the kids' home mascot: the pupil follows the pointer or looks to the centre, and the
/// eye closes briefly on Blink.
/// </summary>
public class EyeMovement : MonoBehaviour
{
    private const float BLINK_DURATION = 0.08f;

    public enum EyeState
    {
        LOOK_CENTER,
        FOLLOW_POINTER
    }

    public RectTransform pupil;
    /// <summary>
    /// How far, in canvas units, the pupil may move from the centre of the eye.
    /// </summary>
    public float maxDistance = 15f;
    public float speed = 10f;

    private EyeState m_state = EyeState.FOLLOW_POINTER;
    private bool m_enabled = true;

    /// <summary>
    /// A disabled eye stops moving and its pupil goes back to the centre.
    /// </summary>
    public void Enable(bool enable)
    {
        m_enabled = enable;
        if (!enable && pupil != null)
        {
            pupil.anchoredPosition = Vector2.zero;
        }
    }

    public void Blink()
    {
        transform.DOKill();
        transform.DOScaleY(0.1f, BLINK_DURATION).OnComplete(delegate
        {
            transform.DOScaleY(1f, BLINK_DURATION);
        });
    }

    public void ChangeState(EyeState state)
    {
        m_state = state;
    }

    private void Update()
    {
        if (!m_enabled || pupil == null)
            return;

        Vector2 target = Vector2.zero;
        if (m_state == EyeState.FOLLOW_POINTER)
        {
            Vector2 direction = (Vector2)Input.mousePosition - (Vector2)transform.position;
            target = Vector2.ClampMagnitude(direction, maxDistance);
        }

        pupil.anchoredPosition = Vector2.Lerp(pupil.anchoredPosition, target, Mathf.Clamp01(Time.deltaTime * speed));
    }
}
