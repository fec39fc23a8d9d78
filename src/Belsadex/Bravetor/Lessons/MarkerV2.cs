using System.Collections;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.Context
{
	/// <summary>
	/// Round counter of the prepositions game: one star per found animal. updateMarker lights the
	/// next star; the callback set with setCallBack runs once the star animation is over.
	/// </summary>
	public class MarkerV2 : MonoBehaviour
	{
		public GameObject[] stars;
		public float animationTime = 1.5f;

		private int _lit;
		private SimpleFunction _callback;

		public int lit { get { return _lit; } }

		public void updateMarker()
		{
			if (stars != null && _lit < stars.Length && stars[_lit] != null)
			{
				stars[_lit].SetActive(true);
				Animator animator = stars[_lit].GetComponent<Animator>();
				if (animator != null)
				{
					animator.SetTrigger("show");
				}
			}
			_lit++;
			StartCoroutine(waitAnimation());
		}

		public void setCallBack(SimpleFunction callback)
		{
			_callback = callback;
		}

		private IEnumerator waitAnimation()
		{
			yield return new WaitForSeconds(animationTime);
			SimpleFunction callback = _callback;
			_callback = null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
