/*
 * Lifts the object by toAdd and brings it back to where bouncing began, bounces times over; Update
 * drives each rise and fall from _time and _bouncesLeft.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Hint bounce: StartBouncing lifts the object by toAdd in timeUp seconds and brings it back in
	/// timeDown seconds, bounces times.
	/// </summary>
	public class EnhacementBouncing : MonoBehaviour
	{
		public float timeUp = 0.25f;
		public float timeDown = 0.25f;
		public Vector3 toAdd = new Vector3(0f, 0.5f, 0f);
		public int bounces = 2;

		private bool _bouncing;
		private int _bouncesLeft;
		private float _time;
		private Vector3 _origin;

		public bool IsBouncing { get { return _bouncing; } }

		public void StartBouncing()
		{
			// A restart mid-bounce keeps the first origin, so the object never drifts up from a
			// lifted spot.
			if (!_bouncing)
			{
				_origin = transform.localPosition;
			}
			_bouncing = true;
			_bouncesLeft = bounces;
			_time = 0f;
		}

		void Update()
		{
			if (!_bouncing)
			{
				return;
			}

			_time += Time.deltaTime;
			float offset;
			if (_time < timeUp)
			{
				offset = timeUp > 0f ? _time / timeUp : 1f;
			}
			else if (_time < timeUp + timeDown)
			{
				offset = timeDown > 0f ? 1f - (_time - timeUp) / timeDown : 0f;
			}
			else
			{
				// The cycle is over, so the object goes back to its origin and the count drops; a
				// bounces of 0 or less still plays one bounce.
				offset = 0f;
				_time = 0f;
				_bouncesLeft--;
				if (_bouncesLeft <= 0)
				{
					_bouncing = false;
				}
			}
			transform.localPosition = _origin + toAdd * offset;
		}
	}
}
