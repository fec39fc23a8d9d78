using UnityEngine;
using Belsadex.Bravetor.Lessons.MH;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// The microwave's drop area. Fresh food (tag "KitchenFood") dropped on it becomes FoodToCook:
	/// it gets the blend material (fresh to cooked), slides into the oven while Adjust is on, and
	/// the camera zooms on the microwave.
	/// </summary>
	public class MicrowaveListener : MonoBehaviour
	{
		public KitchenController KitchenController;
		/// <summary>
		/// Highlight shown while the food that must be cooked is held.
		/// </summary>
		public GameObject outline;
		/// <summary>
		/// Where the food stands inside the oven.
		/// </summary>
		public Transform CookPosition;
		public Vector3 CookScale = new Vector3(0.8f, 0.8f, 1f);

		[HideInInspector]
		public GameObject FoodToCook;
		[HideInInspector]
		public bool Adjust;

		private float _startTime;

		public void ResetStartTime()
		{
			_startTime = Time.timeSinceLevelLoad;
		}

		public bool TryDrop(GameObject food, Vector2 point)
		{
			Collider2D area = GetComponent<Collider2D>();
			if (FoodToCook != null || food == null || food.tag != "KitchenFood" || area == null || !area.enabled || !area.OverlapPoint(point))
			{
				return false;
			}

			FoodToCook = food;
			Rigidbody2D body = food.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.isKinematic = true;
				body.velocity = Vector2.zero;
			}
			Collider2D collider = food.GetComponent<Collider2D>();
			if (collider != null)
			{
				collider.enabled = false;
			}

			Renderer renderer = food.GetComponent<Renderer>();
			SpriteRenderer sprite = food.GetComponent<SpriteRenderer>();
			if (renderer != null && sprite != null && sprite.sprite != null)
			{
				Sprite cooked = cookedSprite(food);
				renderer.material = new Material(Shader.Find("RalrezoHome/BlendTexture"));
				renderer.material.SetTexture("_MainTex", sprite.sprite.texture);
				renderer.material.SetTexture("_SecondTex", (cooked != null ? cooked : sprite.sprite).texture);
				renderer.material.SetFloat("_Blend", 0f);
			}

			Adjust = true;
			ResetStartTime();
			KitchenController.Components.MicrowaveManager.GetIntroMicrowave();
			return true;
		}

		void Update()
		{
			if (!Adjust || FoodToCook == null || CookPosition == null)
			{
				return;
			}
			float t = Mathf.Clamp01((Time.timeSinceLevelLoad - _startTime) * 2f);
			FoodToCook.transform.position = Vector3.Lerp(FoodToCook.transform.position, CookPosition.position, t);
			FoodToCook.transform.localScale = Vector3.Lerp(FoodToCook.transform.localScale, CookScale, t);
		}

		private Sprite cookedSprite(GameObject food)
		{
			FoodModel model = food.GetComponent<FoodModel>();
			if (model != null && model.Cooked != null)
			{
				return model.Cooked;
			}
			if (KitchenController.Lesson != null)
			{
				try
				{
					KitchenFood kind = (KitchenFood)System.Enum.Parse(typeof(KitchenFood), food.name, true);
					return KitchenController.Lesson.GetCookedFoodSprite(kind);
				}
				catch (System.Exception)
				{
				}
			}
			return null;
		}
	}
}
