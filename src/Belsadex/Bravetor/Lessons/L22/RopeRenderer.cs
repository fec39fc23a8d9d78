/*
 * Each physics step, draws a two-point rope from From to From2, or from From to this object's own
 * position when From2 is unset.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	public class RopeRenderer : MonoBehaviour
	{
		public Transform From;
		public Transform From2;
		LineRenderer LineRenderer;

		void Awake()
		{
			LineRenderer = GetComponent<LineRenderer>();
		}

		void FixedUpdate()
		{
			if (From2 == null)
			{
				LineRenderer.SetPosition(0, From.position);
				LineRenderer.SetPosition(1, transform.position);
			}
			else
			{
				LineRenderer.SetPosition(0, From.position);
				LineRenderer.SetPosition(1, From2.position);
			}
		}
	}
}
