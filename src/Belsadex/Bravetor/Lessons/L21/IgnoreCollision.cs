using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// Keeps this object's collider from colliding with another one (the fridge door for pan food).
	/// </summary>
	public class IgnoreCollision : MonoBehaviour
	{
		public GameObject objectToIgnore;

		private Collider2D _ignored;

		public void SetIgnoreCollider(Collider2D other)
		{
			_ignored = other;
			apply();
		}

		void Start()
		{
			if (_ignored == null && objectToIgnore != null)
			{
				_ignored = objectToIgnore.GetComponent<Collider2D>();
			}
			apply();
		}

		private void apply()
		{
			Collider2D own = GetComponent<Collider2D>();
			if (own != null && _ignored != null)
			{
				Physics2D.IgnoreCollision(own, _ignored);
			}
		}
	}
}
