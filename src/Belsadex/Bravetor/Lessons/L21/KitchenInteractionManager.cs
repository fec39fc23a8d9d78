using System;
using System.Collections.Generic;
using UnityEngine;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Lessons.MH;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// Drag and drop of the kitchen food. A touch on a fridge food takes a copy of it into the
	/// kitchen; a touch on loose food (tags "KitchenFood", "KitchenFoodCooked", "KitchenFoodFried")
	/// picks it up. The held food follows the finger; on release it goes, in this order, to the
	/// microwave, the pan, the character's mouth, or falls where it is.
	/// </summary>
	public class KitchenInteractionManager : MonoBehaviour
	{
		public KitchenController KitchenController;
		public PhysicsMaterial2D[] PhysicsMaterials = new PhysicsMaterial2D[0];

		[HideInInspector]
		public bool CanMove = true;
		[HideInInspector]
		public bool MovingFood;

		/// <summary>
		/// The held food, null when nothing is held.
		/// </summary>
		public GameObject ObjectTouched { get; set; }
		/// <summary>
		/// The model of the food last picked up; it stays set while that food is in the pan.
		/// </summary>
		public FoodModel FoodTouched { get; private set; }
		/// <summary>
		/// The kind of the food last picked up (from its name).
		/// </summary>
		public KitchenFood objectEnum { get; private set; }

		private Dictionary<string, PhysicsMaterial2D> _materials = new Dictionary<string, PhysicsMaterial2D>();
		private Vector3 _grabOffset;

		void Awake()
		{
			if (KitchenController == null)
			{
				KitchenController = FindObjectOfType<KitchenController>();
			}
			for (int i = 0; i < PhysicsMaterials.Length; i++)
			{
				if (PhysicsMaterials[i] != null)
				{
					_materials[PhysicsMaterials[i].name] = PhysicsMaterials[i];
				}
			}
		}

		public void EnableInteraction()
		{
			CanMove = true;
			enabled = true;
		}

		public void DisableInteraction()
		{
			CanMove = false;
			release(false);
		}

		/// <summary>
		/// The named material ("Frictionless", "Normal"); made on first use when the scene has none
		/// of that name.
		/// </summary>
		public PhysicsMaterial2D GetPhysicsMaterial(string name)
		{
			PhysicsMaterial2D material;
			if (!_materials.TryGetValue(name, out material))
			{
				material = new PhysicsMaterial2D(name);
				material.friction = name == "Frictionless" ? 0f : 0.4f;
				material.bounciness = 0f;
				_materials[name] = material;
			}
			return material;
		}

		void Update()
		{
			if (!CanMove || Camera.main == null)
			{
				return;
			}
			Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			point.z = 0f;

			if (ObjectTouched == null)
			{
				MovingFood = false;
				if (Input.GetMouseButtonDown(0))
				{
					pick(point);
				}
				return;
			}

			if (Input.GetMouseButton(0))
			{
				MovingFood = true;
				Vector3 position = point + _grabOffset;
				position.z = ObjectTouched.transform.position.z;
				ObjectTouched.transform.position = position;
			}
			else
			{
				drop(point);
			}
		}

		private static bool isFood(GameObject target)
		{
			return target.tag == "KitchenFood" || target.tag == "KitchenFoodCooked" || target.tag == "KitchenFoodFried";
		}

		private void pick(Vector3 point)
		{
			KitchenFridgeManager fridge = KitchenController.Components.FridgeManager;
			GameObject target = null;
			bool fromFridge = false;
			Collider2D[] hits = Physics2D.OverlapPointAll(point);
			for (int i = 0; i < hits.Length && target == null; i++)
			{
				if (fridge != null && fridge.IsFridgeFood(hits[i].gameObject))
				{
					target = hits[i].gameObject;
					fromFridge = true;
				}
				else if (isFood(hits[i].gameObject))
				{
					target = hits[i].gameObject;
				}
			}
			if (target == null)
			{
				return;
			}
			if (fromFridge)
			{
				target = fridge.TakeFood(target);
				if (target == null)
				{
					return;
				}
			}

			ObjectTouched = target;
			FoodTouched = target.GetComponent<FoodModel>();
			KitchenFood kind;
			if (Enum.TryParse(target.name, true, out kind))
			{
				objectEnum = kind;
			}
			_grabOffset = fromFridge ? Vector3.zero : target.transform.position - point;
			_grabOffset.z = 0f;

			KitchenMicrowaveManager microwave = KitchenController.Components.MicrowaveManager;
			if (microwave != null && microwave.MicrowaveListener != null && target == microwave.MicrowaveListener.FoodToCook)
			{
				// Taken out of the oven: the microwave is free for the next food.
				microwave.EnableFoodInteraction();
			}
			Rigidbody2D body = target.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.isKinematic = true;
				body.velocity = Vector2.zero;
			}
			AudioEngine.Sound("Game/pickFood").Play(false);

			if (fromFridge && KitchenController.Lesson != null)
			{
				KitchenController.Lesson.ChooseFood();
			}
		}

		private void drop(Vector3 point)
		{
			GameObject food = ObjectTouched;
			KitchenController.KitchenComponents parts = KitchenController.Components;

			if (parts.MicrowaveManager != null && parts.MicrowaveManager.MicrowaveListener != null
				&& parts.MicrowaveManager.MicrowaveListener.TryDrop(food, point))
			{
				release(false);
				return;
			}
			if (parts.PanManager != null && parts.PanManager.PanListener != null
				&& parts.PanManager.PanListener.TryDrop(food, point))
			{
				release(false);
				return;
			}
			if (parts.CharacterManager != null && parts.CharacterManager.TryFeed(food, point))
			{
				release(false);
				return;
			}
			release(true);
		}

		private void release(bool fall)
		{
			if (ObjectTouched != null && fall)
			{
				Rigidbody2D body = ObjectTouched.GetComponent<Rigidbody2D>();
				if (body != null)
				{
					body.isKinematic = false;
				}
			}
			ObjectTouched = null;
			MovingFood = false;
		}
	}
}
