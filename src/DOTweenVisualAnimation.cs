/*
 * Builds a DOTween Sequence from an inspector list of animation steps and plays it, either on
 * Start or on request. Play calls Setup, which creates a new sequence and passes each entry, in
 * list order, to SetAnim. SetAnim picks a getter/setter pair on the target transform by animation
 * type and hands the tween to SetTweenGeneralParameters. That method applies delay and ease, then
 * places the tween in the sequence by append, insert or join. When loop is set, the completion
 * callback calls Play again, which builds a fresh sequence each round.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class DOTweenVisualAnimation : MonoBehaviour
{
    #region enums

    public enum AnimationType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no case in SetAnim.
        /// </summary>
        Move = 1,
        Rotation,
        Scale,
        Fade,
        MoveAnchoredPosition
    }

    public enum SequenceMode
    {
        /// <summary>
        /// Value 0 matches no case in SetTweenGeneralParameters, so a tween with that mode is not
        /// placed in the sequence.
        /// </summary>
        Append = 1,
        Insert,
        Join
    }

    #endregion

    [System.Serializable]
    public class UITweenAnimation
    {
        public AnimationType type;
        public SequenceMode sequenceMode;
        public Transform animationTarget;
        public float time;
        public float delay;
        /// <summary>
        /// Absolute time in the sequence; read only when sequenceMode is Insert.
        /// </summary>
        public float startAt;
        public Ease ease;
        public AnimationCurve curve;
        public Vector3 to;
        public bool isLocal;
    }

    public bool autoStart;
    public bool loop;
    public List<UITweenAnimation> animations = new List<UITweenAnimation>();

    Sequence sequence;

    // Use this for initialization
    void Start()
    {
        if (autoStart)
        {
            Play();
        }
    }

    void Setup()
    {
        sequence = DOTween.Sequence();
        for (int i = 0; i < animations.Count; i++)
        {
            UITweenAnimation animation = animations[i];
            SetAnim(animation);
        }
    }

    void SetAnim(UITweenAnimation animation)
    {
        Tween tween = null;
        if (animation.animationTarget == null)
        {
            // Writing the fallback into the entry means later calls to Play see this object's
            // transform as the target.
            animation.animationTarget = transform;
        }
        switch (animation.type)
        {
            case AnimationType.Move:
                if (!animation.isLocal)
                {
                    // The lambdas capture the entry, so the tween reads and writes the target's
                    // world position through it.
                    tween = DOTween.To(() => animation.animationTarget.position, x => animation.animationTarget.position = x, animation.to, animation.time);
                }
                else
                {
                    tween = DOTween.To(() => animation.animationTarget.localPosition, x => animation.animationTarget.localPosition = x, animation.to, animation.time);
                }
                break;
            case AnimationType.Rotation:
                if (!animation.isLocal)
                {
                    tween = DOTween.To(() => animation.animationTarget.eulerAngles, x => animation.animationTarget.eulerAngles = x, animation.to, animation.time);
                }
                else
                {
                    tween = DOTween.To(() => animation.animationTarget.localEulerAngles, x => animation.animationTarget.localEulerAngles = x, animation.to, animation.time);
                }
                break;
            case AnimationType.Scale:
                tween = DOTween.To(() => animation.animationTarget.localScale, x => animation.animationTarget.localScale = x, animation.to, animation.time);
                break;
            case AnimationType.MoveAnchoredPosition:
                RectTransform tweenRectTransform = animation.animationTarget.GetComponent<RectTransform>();
                // The z of to is dropped by the cast: to (10, 20, 5) gives anchoredPosition (10,
                // 20).
                tween = DOTween.To(() => tweenRectTransform.anchoredPosition, (Vector2 x) => tweenRectTransform.anchoredPosition = x, (Vector2)animation.to, animation.time);
                break;
        }
        // A type with no case above leaves tween null, and that entry adds nothing to the
        // sequence.
        if (tween == null)
        {
            return;
        }
        SetTweenGeneralParameters(animation, tween);
    }

    void SetTweenGeneralParameters(UITweenAnimation animation, Tween tween)
    {
        TweenParams parms = new TweenParams().SetDelay(animation.delay).SetEase(animation.ease);
        // SetAs copies the delay and ease onto the tween before it joins the sequence.
        tween.SetAs(parms);
        switch (animation.sequenceMode)
        {
            case SequenceMode.Append:
                // Append places the tween after everything already in the sequence, Insert places
                // it at startAt seconds, and Join runs it alongside the previously added tween.
                sequence.Append(tween);
                break;
            case SequenceMode.Insert:
                sequence.Insert(animation.startAt, tween);
                break;
            case SequenceMode.Join:
                sequence.Join(tween);
                break;
        }
    }

    [ContextMenu("Preview")]
    public void Play()
    {
        Setup();
        // Each loop round rebuilds the sequence through Setup, so the values reached at the end of
        // one round are the starting point of the next.
        sequence.Play().OnComplete(() => 
        {
            if (loop)
            {
                Play();
            }
        });
    }
}
