using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// The fridge. Once the lesson allows it (SetCanOpen), its door opens (CheckDoor, or a tap:
	/// Button message "click") and shows the foods inside; touching one takes a copy of it into
	/// the kitchen. CloseDoor shuts it.
	/// </summary>
	public class KitchenFridgeManager : MonoBehaviour
	{
		public KitchenController KitchenController;
		public GameObject fridgeDoor;
		/// <summary>
		/// The foods in the fridge, each named after its KitchenFood.
		/// </summary>
		public GameObject[] food = new GameObject[0];

		public bool DoorOpened { get; private set; }

		private bool _canOpen;

		void Awake()
		{
			if (KitchenController == null)
			{
				KitchenController = FindObjectOfType<KitchenController>();
			}
		}

		public void SetCanOpen(bool canOpen)
		{
			_canOpen = canOpen;
		}

		/// <summary>
		/// Opens the door when opening is allowed and it is shut.
		/// </summary>
		public void CheckDoor()
		{
			if (_canOpen && !DoorOpened)
			{
				setDoor(true);
			}
		}

		public void CloseDoor()
		{
			if (DoorOpened)
			{
				setDoor(false);
			}
			_canOpen = false;
		}

		public void click()
		{
			if (DoorOpened)
			{
				setDoor(false);
			}
			else
			{
				CheckDoor();
			}
		}

		public bool IsFridgeFood(GameObject target)
		{
			if (!DoorOpened)
			{
				return false;
			}
			for (int i = 0; i < food.Length; i++)
			{
				if (food[i] == target)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A loose copy of a fridge food, in the kitchen's food container, tagged "KitchenFood".
		/// </summary>
		public GameObject TakeFood(GameObject fridgeFood)
		{
			GameObject copy = Instantiate(fridgeFood);
			if (copy == null)
			{
				return null;
			}
			copy.name = fridgeFood.name;
			copy.tag = "KitchenFood";
			if (KitchenController != null && KitchenController.Components.FoodParent != null)
			{
				copy.transform.SetParent(KitchenController.Components.FoodParent.transform, true);
			}
			copy.transform.position = fridgeFood.transform.position;
			if (copy.GetComponent<Rigidbody2D>() == null)
			{
				copy.AddComponent<Rigidbody2D>();
			}
			if (copy.GetComponent<EnhacementBouncing>() == null)
			{
				copy.AddComponent<EnhacementBouncing>();
			}
			return copy;
		}

		private void setDoor(bool open)
		{
			DoorOpened = open;
			AudioEngine.Sound(open ? "Game/FridgeOpen" : "Game/FridgeClose").Play(false);
			if (fridgeDoor != null)
			{
				Vector3 scale = fridgeDoor.transform.localScale;
				scale.x = open ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
				fridgeDoor.transform.localScale = scale;
			}
			for (int i = 0; i < food.Length; i++)
			{
				if (food[i] != null)
				{
					food[i].SetActive(open);
				}
			}
		}
	}
}
