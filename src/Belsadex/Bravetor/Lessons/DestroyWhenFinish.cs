using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Put on a one-shot sound object: counts it as playing while its AudioSource plays, then
	/// destroys the object. soundsActive lets a lesson wait for intro sounds before asking.
	/// </summary>
	public class DestroyWhenFinish : MonoBehaviour
	{
		public static int soundsActive;

		private AudioSource _source;
		private bool _counted;

		void Start()
		{
			_source = GetComponent<AudioSource>();
			soundsActive++;
			_counted = true;
		}

		void Update()
		{
			if (_source == null || !_source.isPlaying)
			{
				Destroy(gameObject);
			}
		}

		void OnDestroy()
		{
			if (_counted)
			{
				soundsActive--;
				_counted = false;
			}
		}
	}
}
