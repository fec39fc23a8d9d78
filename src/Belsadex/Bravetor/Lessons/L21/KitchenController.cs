using System;
using UnityEngine;
using Belsadex.Bravetor.Lessons.L5;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// Hub of the kitchen scene: holds its parts (the kitchen, pan and character layers, the food
	/// container and the managers) and the food layering, and knows the lesson that grades the
	/// child's cooking. Parts left unset are looked up in the scene on Awake.
	/// </summary>
	public class KitchenController : MonoBehaviour
	{
		[Serializable]
		public class KitchenComponents
		{
			public GameObject KitchenParent;
			public GameObject PanParent;
			public GameObject CharactersParent;
			public GameObject FoodParent;
			public KitchenPanManager PanManager;
			public KitchenMicrowaveManager MicrowaveManager;
			public KitchenInterfaceManager InterfaceManager;
			public KitchenInteractionManager InteractionManager;
			public KitchenFridgeManager FridgeManager;
			public KitchenCharacterManager CharacterManager;
		}

		public KitchenComponents Components = new KitchenComponents();
		/// <summary>
		/// The lesson being played in this kitchen (MH1); null when the kitchen is played freely.
		/// </summary>
		public MH1Controller Lesson;
		public float FoodDepth = -0.5f;
		public int FoodSortingOrder = 100;

		[SerializeField]
		private Character animal = Character.Lisa;

		/// <summary>
		/// The character in the kitchen (the lesson's when there is one); its name is also the id
		/// of its voice sounds.
		/// </summary>
		public Character Animal
		{
			get { return Lesson != null ? Lesson.animal : animal; }
			set { animal = value; }
		}

		void Awake()
		{
			if (Lesson == null)
			{
				Lesson = FindObjectOfType<MH1Controller>();
			}
			if (Components == null)
			{
				Components = new KitchenComponents();
			}
			if (Components.PanManager == null)
			{
				Components.PanManager = FindObjectOfType<KitchenPanManager>();
			}
			if (Components.MicrowaveManager == null)
			{
				Components.MicrowaveManager = FindObjectOfType<KitchenMicrowaveManager>();
			}
			if (Components.InterfaceManager == null)
			{
				Components.InterfaceManager = FindObjectOfType<KitchenInterfaceManager>();
			}
			if (Components.InteractionManager == null)
			{
				Components.InteractionManager = FindObjectOfType<KitchenInteractionManager>();
			}
			if (Components.FridgeManager == null)
			{
				Components.FridgeManager = FindObjectOfType<KitchenFridgeManager>();
			}
			if (Components.CharacterManager == null)
			{
				Components.CharacterManager = FindObjectOfType<KitchenCharacterManager>();
			}
			if (Lesson != null)
			{
				if (Components.KitchenParent == null)
				{
					Components.KitchenParent = Lesson.kitchenParent;
				}
				if (Components.PanParent == null)
				{
					Components.PanParent = Lesson.panParent;
				}
				if (Components.CharactersParent == null)
				{
					Components.CharactersParent = Lesson.charactersParent;
				}
				if (Components.FoodParent == null && Lesson.foodParent != null)
				{
					Components.FoodParent = Lesson.foodParent.gameObject;
				}
			}
		}
	}
}
