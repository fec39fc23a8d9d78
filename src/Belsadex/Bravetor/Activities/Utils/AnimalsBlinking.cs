using UnityEngine;

namespace Belsadex.Bravetor.Activities.Utils
{
	/// <summary>
	/// Makes a face blink while Blinking is on: every interval seconds the closed-eyes object shows
	/// for blinkTime seconds.
	/// </summary>
	public class AnimalsBlinking : MonoBehaviour
	{
		public bool Blinking;
		public GameObject closedEyes;
		public float interval = 3f;
		public float blinkTime = 0.15f;

		private float _time;

		public bool EyesClosed { get; private set; }

		void Update()
		{
			if (!Blinking)
			{
				setClosed(false);
				_time = 0f;
				return;
			}
			_time += Time.deltaTime;
			if (_time >= interval + blinkTime)
			{
				_time = 0f;
			}
			setClosed(_time >= interval);
		}

		private void setClosed(bool closed)
		{
			if (closed == EyesClosed)
			{
				return;
			}
			EyesClosed = closed;
			if (closedEyes != null)
			{
				closedEyes.SetActive(closed);
			}
		}
	}
}
