using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The bedroom radio: RadioInteraction (also a tap, Button message "click") switches the music
	/// on or off. The music plays on sound ids "All" and "All2", which the lesson stops when a toy
	/// is picked up.
	/// </summary>
	public class BedroomRadioManager : MonoBehaviour
	{
		public bool on;
		public Animator animator;

		private bool _playing;

		public void click()
		{
			RadioInteraction();
		}

		public void RadioInteraction()
		{
			on = !on;
			UtilSound.PlaySound("Game/Radio", ".wav");
			if (animator != null)
			{
				animator.SetBool("On", on);
			}
		}

		void Update()
		{
			if (on && !_playing)
			{
				_playing = true;
				UtilSound.PlaySoundIDLoop("Game/RadioMusic", "All", ".wav", 0.8f);
			}
			else if (!on && _playing)
			{
				_playing = false;
				UtilSound.StopSoundID("All");
				UtilSound.StopSoundID("All2");
			}
		}
	}
}
