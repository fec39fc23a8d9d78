/*
 * Paints the toy's sprites in its ColorName; startAnimation sets "start", waits duration seconds,
 * calls m_animationEnded, then destroys the object.
 */
using System.Collections;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L20
{
	/// <summary>
	/// The toy made from a finished puzzle: painted in the puzzle's colour, it plays its animation
	/// and then tells the lesson (m_animationEnded).
	/// </summary>
	public class AfterPuzzleAnimation : MonoBehaviour
	{
		public delegate void AnimationEnded();

		public ColorName color;
		public float duration = 3f;
		public AnimationEnded m_animationEnded;

		public static Color ToColor(ColorName name)
		{
			switch (name)
			{
				case ColorName.Blue:
					return new Color(0.2f, 0.45f, 0.95f, 1f);
				case ColorName.Green:
					return new Color(0.3f, 0.8f, 0.3f, 1f);
				case ColorName.Red:
					return new Color(0.9f, 0.2f, 0.2f, 1f);
				// Yellow, and any value not listed, gets the yellow tint.
				default:
					return new Color(1f, 0.85f, 0.2f, 1f);
			}
		}

		public void setColor()
		{
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].color = ToColor(color);
			}
		}

		public void startAnimation()
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetTrigger("start");
			}
			// The coroutine runs on this object, so deactivating it before duration passes means
			// neither the callback nor the destroy happens.
			StartCoroutine(play());
		}

		private IEnumerator play()
		{
			yield return new WaitForSeconds(duration);
			if (m_animationEnded != null)
			{
				m_animationEnded();
			}
			// The callback runs before the destroy, so the lesson can still use this object when
			// it is told.
			Destroy(gameObject);
		}
	}
}
