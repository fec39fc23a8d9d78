using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The futon: a tap (Button message "click") makes it bounce.
	/// </summary>
	public class BedroomFutonManager : MonoBehaviour
	{
		public void click()
		{
			UtilSound.PlaySound("Game/Futon", ".wav");
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetTrigger("Bounce");
			}
		}
	}
}
