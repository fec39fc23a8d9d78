using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// The pan's drop area in the kitchen. Fresh food (tag "KitchenFood") dropped on it goes to the
	/// pan scene and starts frying.
	/// </summary>
	public class PanListener : MonoBehaviour
	{
		public KitchenController KitchenController;
		/// <summary>
		/// Highlight shown while the food that must be fried is held.
		/// </summary>
		public GameObject outline;

		public bool TryDrop(GameObject food, Vector2 point)
		{
			Collider2D area = GetComponent<Collider2D>();
			if (food == null || food.tag != "KitchenFood" || area == null || !area.enabled || !area.OverlapPoint(point))
			{
				return false;
			}

			KitchenPanManager pan = KitchenController.Components.PanManager;
			if (pan.Frying)
			{
				return false;
			}
			pan.GetIntroPan();
			pan.Frying = true;
			// The pan scene builds its own copy of the food; the kitchen one is gone.
			Destroy(food);
			return true;
		}
	}
}
