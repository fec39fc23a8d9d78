using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons
{
	/// <summary>
	/// Per-animal table of reactions, one function per world; subclasses fill dicFunc in Awake.
	/// </summary>
	public abstract class AnimalAnimations : MonoBehaviour
	{
		protected Dictionary<int, GetAnimationFunc> dicFunc = new Dictionary<int, GetAnimationFunc>();

		public virtual void Awake()
		{
		}

		public virtual AnimalAnimation getAnimation(int world, int place, bool correct)
		{
			GetAnimationFunc func;
			if (dicFunc != null && dicFunc.TryGetValue(world, out func))
			{
				return func(place, correct);
			}
			return new AnimalAnimation(correct ? "happy" : "nono", null, 0);
		}

		public virtual Vector2 getColliderOffset(int world, int place)
		{
			return Vector2.zero;
		}
	}
}
