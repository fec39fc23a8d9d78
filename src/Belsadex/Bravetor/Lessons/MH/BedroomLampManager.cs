using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// The bedside lamp: a tap (Button message "click") switches its light.
	/// </summary>
	public class BedroomLampManager : MonoBehaviour
	{
		public GameObject lightObject;
		public bool on = true;

		void Start()
		{
			apply();
		}

		public void click()
		{
			on = !on;
			UtilSound.PlaySound("Game/Lamp", ".wav");
			apply();
		}

		private void apply()
		{
			if (lightObject != null)
			{
				lightObject.SetActive(on);
			}
		}
	}
}
