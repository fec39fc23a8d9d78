/*
 * Each eye is shifted from its resting local position toward the target by radius, ignoring depth.
 * colocateEyes tweens the eyes back to rest and pauses this following until the tween time has
 * passed.
 */
using DG.Tweening;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L20
{
	/// <summary>
	/// Bobby's eyes: while enabled they look at the target (the piece to find). colocateEyes
	/// centres them first.
	/// </summary>
	public class FollowObjective : MonoBehaviour
	{
		public GameObject target;
		public Transform[] eyes = new Transform[0];
		public float radius = 0.15f;

		private Vector3[] _centers;
		private bool _placing;

		void Awake()
		{
			// Rest positions are read once here, so the eyes must be assigned before Awake.
			_centers = new Vector3[eyes.Length];
			for (int i = 0; i < eyes.Length; i++)
			{
				_centers[i] = eyes[i] != null ? eyes[i].localPosition : Vector3.zero;
			}
		}

		public void colocateEyes(float time)
		{
			_placing = true;
			for (int i = 0; i < eyes.Length; i++)
			{
				if (eyes[i] != null)
				{
					eyes[i].DOLocalMove(_centers[i], time, false);
				}
			}
			// endPlacing runs after the tween's duration and lets Update follow the target again.
			Invoke("endPlacing", time);
		}

		private void endPlacing()
		{
			_placing = false;
		}

		void Update()
		{
			if (_placing || target == null)
			{
				return;
			}
			for (int i = 0; i < eyes.Length; i++)
			{
				if (eyes[i] == null || eyes[i].parent == null)
				{
					continue;
				}
				Vector3 center = eyes[i].parent.TransformPoint(_centers[i]);
				Vector3 direction = target.transform.position - center;
				direction.z = 0f;
				// For example, a target 3 right and 4 up with radius 0.15 gives an offset of
				// (0.09, 0.12); a zero direction gives no offset.
				Vector3 look = direction.magnitude > 0f ? direction.normalized * radius : Vector3.zero;
				eyes[i].localPosition = _centers[i] + look;
			}
		}
	}
}
