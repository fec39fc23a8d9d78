/*
 * initJai shows the hint character, sets its "animate" trigger and puts the pointer on the asked
 * animal; once showTime passes, Update hides the pointer and sets "finish".
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.Context
{
	/// <summary>
	/// Hint character: flies in and points at the asked animal's hiding place for a moment.
	/// </summary>
	public class JaiHAS2 : MonoBehaviour
	{
		public float showTime = 3f;
		public GameObject pointer;

		/// <summary>
		/// -1 means no hint is timed, so Update does nothing until initJai runs.
		/// </summary>
		private float _hideTime = -1f;

		public void initJai()
		{
			gameObject.SetActive(true);
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetTrigger("animate");
			}
			HAS2Controller controller = HAS2Controller.instance;
			if (pointer != null && controller != null)
			{
				pointer.SetActive(true);
				pointer.transform.position = controller.getCurrentAnimal.transform.position;
			}
			_hideTime = Time.time + showTime;
		}

		void Update()
		{
			if (_hideTime >= 0f && Time.time >= _hideTime)
			{
				_hideTime = -1f;
				if (pointer != null)
				{
					pointer.SetActive(false);
				}
				Animator animator = GetComponent<Animator>();
				if (animator != null)
				{
					animator.SetTrigger("finish");
				}
			}
		}
	}
}
