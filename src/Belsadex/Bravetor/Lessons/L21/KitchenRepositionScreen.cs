using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// Records the screen's aspect (width / height) for the kitchen's layouts: up to 1.38 counts as
	/// 4:3, above as 16:9.
	/// </summary>
	public class KitchenRepositionScreen : MonoBehaviour
	{
		public static float aspect = 4f / 3f;

		void Awake()
		{
			if (Screen.height > 0)
			{
				aspect = (float)Screen.width / Screen.height;
			}
		}
	}
}
