using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The blanket: a tap (Button message "click") covers or uncovers the bed.
	/// </summary>
	public class BedroomBlanketManager : MonoBehaviour
	{
		public bool covered;

		public void click()
		{
			covered = !covered;
			UtilSound.PlaySound("Game/Blanket", ".wav");
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetBool("Covered", covered);
			}
		}
	}
}
