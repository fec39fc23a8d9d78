using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// One reaction of a hidden animal: the animator trigger to set (null for none) and an optional
	/// path of local offsets walked in duration seconds.
	/// </summary>
	public class AnimalAnimation
	{
		public string trigger;
		public Vector3[] path;
		public float duration;

		public AnimalAnimation(string trigger, Vector3[] path, float duration)
		{
			this.trigger = trigger;
			this.path = path;
			this.duration = duration;
		}
	}
}
