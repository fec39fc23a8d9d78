using UnityEngine;

namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// Base of every onboarding step; the manager calls Enter each time the step is shown.
	/// </summary>
	public abstract class OnBoardingSubScreen : MonoBehaviour
	{
		[HideInInspector]
		public OnBoardingManager onBoarding;

		public abstract void Enter();
		public abstract void NextScreen();
		public abstract void PreviousScreen();
	}
}
