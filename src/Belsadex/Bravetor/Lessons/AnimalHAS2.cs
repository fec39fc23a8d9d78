using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.Context
{
	/// <summary>
	/// One hiding animal of the prepositions game. appear puts it at one of the world's places
	/// (1..8); a tap (Button message "click") answers the current question: the asked animal is
	/// correct, any other is wrong, and either way it plays its reaction.
	/// </summary>
	public class AnimalHAS2 : MonoBehaviour
	{
		public EAnimalsHAS2 type;
		/// <summary>
		/// Hiding spots of the world; place p stands at places[p - 1].
		/// </summary>
		public Transform[] places;
		/// <summary>
		/// Places this animal fits in; empty allows all eight.
		/// </summary>
		public List<int> allowedPlaces = new List<int>();
		public AnimalAnimations animations;

		public int _hidePosition;

		private Animator _animator;
		private BoxCollider2D _collider;
		private Vector2 _colliderOffset;
		private bool _reacting;

		void Awake()
		{
			_animator = GetComponentInChildren<Animator>();
			_collider = GetComponent<BoxCollider2D>();
			if (_collider != null)
			{
				_colliderOffset = _collider.offset;
			}
			if (animations == null)
			{
				animations = GetComponent<AnimalAnimations>();
			}
		}

		public bool isPlaceAllowed(int place)
		{
			return allowedPlaces.Count == 0 || allowedPlaces.Contains(place);
		}

		public void appear(int place)
		{
			_hidePosition = place;
			_reacting = false;
			gameObject.SetActive(true);
			if (places != null && place - 1 >= 0 && place - 1 < places.Length && places[place - 1] != null)
			{
				transform.position = places[place - 1].position;
			}
			if (_collider != null && animations != null)
			{
				_collider.offset = _colliderOffset + animations.getColliderOffset(world, place);
			}
			if (animations != null)
			{
				animations.SendMessage("ResetNono", SendMessageOptions.DontRequireReceiver);
			}
			if (_animator != null)
			{
				_animator.SetTrigger("appear");
			}
		}

		public void hide()
		{
			StopAllCoroutines();
			_reacting = false;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Tap on the animal.
		/// </summary>
		public void click()
		{
			HAS2Controller controller = HAS2Controller.instance;
			if (controller == null || controller.state != HAS2Controller.EState.finding || _reacting)
			{
				return;
			}

			bool correct = controller.getCurrentAnimal == this;
			play(correct);
			if (correct)
			{
				controller.correct();
			}
			else
			{
				controller.incorrect();
			}
		}

		private int world
		{
			get { return HAS2Controller.instance != null ? HAS2Controller.instance.numWorld : 0; }
		}

		private void play(bool correct)
		{
			if (animations == null)
			{
				return;
			}
			AnimalAnimation animation = animations.getAnimation(world, _hidePosition, correct);
			if (animation == null)
			{
				return;
			}
			if (!string.IsNullOrEmpty(animation.trigger) && _animator != null)
			{
				_animator.SetTrigger(animation.trigger);
			}
			if (animation.path != null && animation.path.Length > 0)
			{
				StartCoroutine(followPath(animation));
			}
		}

		/// <summary>
		/// Walks the path's offsets from the current spot, each leg an equal share of the duration.
		/// </summary>
		private IEnumerator followPath(AnimalAnimation animation)
		{
			_reacting = true;
			Vector3 origin = transform.localPosition;
			int legs = Mathf.Max(1, animation.path.Length - 1);
			float legTime = animation.duration / legs;
			for (int i = 0; i < animation.path.Length - 1; i++)
			{
				float time = 0f;
				while (time < legTime)
				{
					time += Time.deltaTime;
					float t = legTime > 0f ? Mathf.Clamp01(time / legTime) : 1f;
					transform.localPosition = origin + Vector3.Lerp(animation.path[i], animation.path[i + 1], t);
					yield return null;
				}
			}
			transform.localPosition = origin + animation.path[animation.path.Length - 1];
			_reacting = false;
		}
	}
}
