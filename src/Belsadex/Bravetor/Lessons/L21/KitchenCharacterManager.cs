using System.Collections;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Lessons.MH;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// The hungry character. Opens its mouth while a cooked or fried food is held; food dropped on
	/// its mouth is graded by the lesson: the wanted food, served as asked, is eaten and rewarded,
	/// anything else is refused.
	/// </summary>
	public class KitchenCharacterManager : MonoBehaviour
	{
		public KitchenController KitchenController;
		/// <summary>
		/// Drop area of the mouth; when unset, anywhere within mouthRadius of the character.
		/// </summary>
		public Collider2D mouth;
		public float mouthRadius = 2f;

		[HideInInspector]
		public bool mouthOpened;

		private Animator _animator;

		/// <summary>
		/// The character's animator (the character is made by the lesson at run time).
		/// </summary>
		public Animator animator
		{
			get
			{
				if (_animator == null && KitchenController != null && KitchenController.Components.CharactersParent != null)
				{
					_animator = KitchenController.Components.CharactersParent.GetComponentInChildren<Animator>();
				}
				return _animator;
			}
			set { _animator = value; }
		}

		void Awake()
		{
			if (KitchenController == null)
			{
				KitchenController = FindObjectOfType<KitchenController>();
			}
		}

		void Update()
		{
			KitchenInteractionManager interaction = KitchenController != null ? KitchenController.Components.InteractionManager : null;
			bool servedFood = interaction != null && interaction.ObjectTouched != null
				&& (interaction.ObjectTouched.tag == "KitchenFoodCooked" || interaction.ObjectTouched.tag == "KitchenFoodFried");
			if (servedFood != mouthOpened)
			{
				mouthOpened = servedFood;
				if (animator != null)
				{
					animator.SetBool("MouthOpened", mouthOpened);
				}
			}
		}

		public bool TryFeed(GameObject food, Vector2 point)
		{
			if (food == null || !nearMouth(point))
			{
				return false;
			}
			if (food.tag != "KitchenFoodCooked" && food.tag != "KitchenFoodFried")
			{
				return false;
			}

			L5.MH1Controller lesson = KitchenController.Lesson;
			bool right = lesson != null && food.name == lesson.wantedFood.ToString()
				&& ((lesson.cookType == CookType.Cooked && food.tag == "KitchenFoodCooked")
					|| (lesson.cookType == CookType.Fried && food.tag == "KitchenFoodFried"));

			if (right)
			{
				AudioEngine.Sound("Game/Eat").Play(false);
				if (animator != null)
				{
					animator.SetTrigger("Eat");
				}
				lesson.GiveReward(food.name);
				Destroy(food);
				// Run here, not on the lesson: the GameManager stops the lesson's coroutines when
				// it hears "Correct", which would cut the next-food step short.
				StartCoroutine(lesson.Correct());
				return true;
			}

			if (animator != null)
			{
				animator.SetTrigger("Nono");
			}
			if (lesson != null)
			{
				lesson.Incorrect();
			}
			return false;
		}

		public IEnumerator giveReward()
		{
			if (animator != null)
			{
				animator.SetTrigger("Happy");
			}
			yield return new WaitForSeconds(2f);
			if (animator != null)
			{
				animator.SetTrigger("StandBy");
			}
		}

		private bool nearMouth(Vector2 point)
		{
			if (mouth != null)
			{
				return mouth.OverlapPoint(point);
			}
			Transform character = KitchenController.Components.CharactersParent != null ? KitchenController.Components.CharactersParent.transform : transform;
			return Vector2.Distance(point, character.position) <= mouthRadius;
		}
	}
}
