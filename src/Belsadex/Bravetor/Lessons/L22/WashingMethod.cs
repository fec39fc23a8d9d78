/*
 * Calls the overridable WashingActionMethod every frame; subclasses supply that action and
 * FinishWashing.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	public class WashingMethod : MonoBehaviour
	{
		public bool Washing;

		void Update()
		{
			WashingActionMethod();
		}

		protected virtual void WashingActionMethod()
		{

		}

		public virtual void FinishWashing()
		{

		}
	}
}
