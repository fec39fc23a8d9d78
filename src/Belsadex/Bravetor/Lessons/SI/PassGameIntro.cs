using UnityEngine;

namespace Belsadex.Bravetor.Lessons.SI
{
	/// <summary>
	/// Lets a tap skip the intro: the first tap after init calls the given function once and the
	/// component removes itself.
	/// </summary>
	public class PassGameIntro : MonoBehaviour
	{
		private SimpleFunction _onSkip;

		public void init(SimpleFunction onSkip)
		{
			_onSkip = onSkip;
		}

		void Update()
		{
			if (_onSkip == null || !Input.GetMouseButtonDown(0))
			{
				return;
			}
			SimpleFunction onSkip = _onSkip;
			_onSkip = null;
			onSkip();
			Destroy(this);
		}
	}
}
