/*
 * Update turns the pointer into a world point at z 0 and then takes one of three paths. On a fresh
 * press with empty hands it picks a toy. While the button is held it moves the held toy. On the
 * first frame the button is up it drops the toy. The held toy stays kinematic while dragged, so
 * physics leaves it alone until drop gives it back.
 */
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Lessons.L8;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.MH
{
	/// <summary>
	/// Drag and drop of the bedroom toys (tag "BedroomToy"). Picking one up asks the lesson whether
	/// it is the wanted toy; dropping it on a shelf asks whether toy and shelf are right; dropping
	/// it anywhere else lets it fall back.
	/// </summary>
	public class BedroomInteractionManager : MonoBehaviour
	{
		public const string TOY_TAG = "BedroomToy";

		public MH2Controller controller;
		public BedroomShelfManager shelfManager;

		public GameObject objectTouched;

		private Vector3 _grabOffset;

		void Awake()
		{
			if (controller == null)
			{
				// The controller is only looked for on this same object, while the shelf manager
				// is searched across the whole scene.
				controller = GetComponent<MH2Controller>();
			}
			if (shelfManager == null)
			{
				shelfManager = FindObjectOfType<BedroomShelfManager>();
			}
		}

		void Update()
		{
			if (controller == null || Camera.main == null)
			{
				return;
			}
			Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			point.z = 0f;

			if (objectTouched == null)
			{
				if (Input.GetMouseButtonDown(0))
				{
					pick(point);
				}
				return;
			}

			if (Input.GetMouseButton(0))
			{
				// The grab offset keeps the toy at the spot where the finger first took it, so it
				// does not jump. The toy keeps its own depth.
				Vector3 position = point + _grabOffset;
				position.z = objectTouched.transform.position.z;
				objectTouched.transform.position = position;
			}
			else
			{
				drop(point);
			}
		}

		private void pick(Vector3 point)
		{
			Collider2D hit = null;
			Collider2D[] hits = Physics2D.OverlapPointAll(point);
			for (int i = 0; i < hits.Length && hit == null; i++)
			{
				if (hits[i].tag == TOY_TAG)
				{
					hit = hits[i];
				}
			}
			if (hit == null)
			{
				return;
			}
			objectTouched = hit.gameObject;
			_grabOffset = objectTouched.transform.position - point;
			_grabOffset.z = 0f;
			Rigidbody2D body = objectTouched.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.isKinematic = true;
				body.velocity = Vector2.zero;
			}
			AudioEngine.Sound("Game/pickToy").Play(false);
			controller.IsCorrectToy(objectTouched);
		}

		private void drop(Vector3 point)
		{
			GameObject toy = objectTouched;
			objectTouched = null;
			Rigidbody2D body = toy.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.isKinematic = false;
			}

			int shelf = shelfManager != null ? shelfManager.ShelfAt(point) : -1;
			if (shelf >= 0)
			{
				// Shelf 1 is the right shelf, so ShelfAt returning 1 leads to IsCorrectToy(toy,
				// true). With no shelf manager, shelf is -1 and no check runs.
				controller.IsCorrectToy(toy, shelf == 1);
			}
		}
	}
}
