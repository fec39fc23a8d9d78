using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.SI
{
	/// <summary>
	/// Intro that asks the child to shake the tablet. A shake (or a tap, or maxWait seconds) ends
	/// it: the target gets the callback message and the effect removes itself.
	/// </summary>
	public class ShakeTablet : MonoBehaviour
	{
		private const float SHAKE_THRESHOLD = 1.5f;

		public ElementsGroup group;
		public GameObject target;
		public string callbackMethodName;
		public float maxWait = 6f;

		private Vector3 _lastAcceleration;
		private float _time;
		private bool _done;

		/// <summary>
		/// Builds the effect from the Resources prefab "ShakeTablet/&lt;group&gt;" when there is one,
		/// else from a blank object with a tablet sprite.
		/// </summary>
		public static ShakeTablet createShakeTabletEffect(ElementsGroup group, GameObject target, string callbackMethodName)
		{
			GameObject effect = null;
			GameObject prefab = Resources.Load<GameObject>("ShakeTablet/" + group);
			if (prefab != null)
			{
				effect = Object.Instantiate(prefab);
			}
			if (effect == null)
			{
				effect = new GameObject("ShakeTablet");
				GameObject tablet = new GameObject("Tablet");
				tablet.transform.SetParent(effect.transform, false);
				tablet.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ShakeTablet/tablet");
			}

			ShakeTablet shake = effect.GetComponent<ShakeTablet>();
			if (shake == null)
			{
				shake = effect.AddComponent<ShakeTablet>();
			}
			shake.group = group;
			shake.target = target;
			shake.callbackMethodName = callbackMethodName;
			return shake;
		}

		void Start()
		{
			_lastAcceleration = Input.acceleration;
			AudioEngine.Voice("Other/ShakeTablet").Play(false);
		}

		void Update()
		{
			if (_done)
			{
				return;
			}
			_time += Time.deltaTime;
			Vector3 acceleration = Input.acceleration;
			bool shaken = (acceleration - _lastAcceleration).magnitude > SHAKE_THRESHOLD;
			_lastAcceleration = acceleration;

			if (shaken || Input.GetMouseButtonDown(0) || _time >= maxWait)
			{
				finish();
			}
		}

		private void finish()
		{
			_done = true;
			AudioEngine.Sound("Game/shake").Play(false);
			if (target != null && !string.IsNullOrEmpty(callbackMethodName))
			{
				target.SendMessage(callbackMethodName);
			}
			Destroy(gameObject);
		}
	}
}
