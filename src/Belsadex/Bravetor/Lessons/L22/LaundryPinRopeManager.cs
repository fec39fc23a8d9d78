using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	/// <summary>
	/// The clothes line: the free pins and the clean clothes still to hang. When the last one is
	/// pinned the laundry game ends.
	/// </summary>
	public class LaundryPinRopeManager : MonoBehaviour
	{
		public LaundryController LaundryController;
		public List<GameObject> Pins = new List<GameObject>();

		[HideInInspector]
		public int LeftWashablesPin;
		[HideInInspector]
		public int WashablesToPin;

		private bool _pinning;

		void Awake()
		{
			if (LaundryController == null)
			{
				LaundryController = FindObjectOfType<LaundryController>();
			}
		}

		public void StartPinning(int clothes)
		{
			LeftWashablesPin = clothes;
			WashablesToPin = clothes;
			_pinning = true;
		}

		void Update()
		{
			if (_pinning && WashablesToPin <= 0)
			{
				_pinning = false;
				LaundryController.Finish();
			}
		}
	}
}
