using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	/// <summary>
	/// Drag of the laundry (tags "LaundryCloth", "LaundrySoap", "LaundryWashedCloth"). The held
	/// object follows the finger; it is let go in LateUpdate, after the machine and the rope have
	/// seen the release, and falls unless one of them took it.
	/// </summary>
	public class LaundryInteractionManager : MonoBehaviour
	{
		public LaundryController LaundryController;

		/// <summary>
		/// The held object, null when nothing is held.
		/// </summary>
		public GameObject ObjectTouched { get; set; }
		[HideInInspector]
		public bool MovingWashable;
		/// <summary>
		/// The model of the object last picked up.
		/// </summary>
		public WashableModel ObjectModel { get; private set; }

		public bool InteractionEnabled { get; private set; }

		private Vector3 _grabOffset;

		void Awake()
		{
			InteractionEnabled = true;
			if (LaundryController == null)
			{
				LaundryController = FindObjectOfType<LaundryController>();
			}
		}

		/// <summary>
		/// Drops what is held (it falls) and ignores touches until EnableInteraction.
		/// </summary>
		public void DisableInteraction()
		{
			InteractionEnabled = false;
			if (ObjectTouched != null)
			{
				Rigidbody2D body = ObjectTouched.GetComponent<Rigidbody2D>();
				if (body != null && ObjectTouched.tag != "LaundryPinnedCloth")
				{
					body.isKinematic = false;
				}
			}
			ObjectTouched = null;
			MovingWashable = false;
		}

		public void EnableInteraction()
		{
			InteractionEnabled = true;
		}

		private static bool isWashable(GameObject target)
		{
			return target.tag == "LaundryCloth" || target.tag == "LaundrySoap" || target.tag == "LaundryWashedCloth";
		}

		void Update()
		{
			if (!InteractionEnabled || Camera.main == null)
			{
				return;
			}
			Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			point.z = 0f;

			if (ObjectTouched == null)
			{
				if (!Input.GetMouseButtonDown(0))
				{
					return;
				}
				Collider2D[] hits = Physics2D.OverlapPointAll(point);
				for (int i = 0; i < hits.Length; i++)
				{
					if (isWashable(hits[i].gameObject))
					{
						pick(hits[i].gameObject, point);
						break;
					}
				}
				return;
			}

			if (Input.GetMouseButton(0))
			{
				MovingWashable = true;
				Vector3 position = point + _grabOffset;
				position.z = ObjectTouched.transform.position.z;
				ObjectTouched.transform.position = position;
			}
		}

		void LateUpdate()
		{
			if (ObjectTouched != null && !Input.GetMouseButton(0))
			{
				Rigidbody2D body = ObjectTouched.GetComponent<Rigidbody2D>();
				if (body != null)
				{
					body.isKinematic = false;
				}
				ObjectTouched = null;
				MovingWashable = false;
			}
		}

		private void pick(GameObject target, Vector3 point)
		{
			ObjectTouched = target;
			ObjectModel = target.GetComponent<WashableModel>();
			_grabOffset = target.transform.position - point;
			_grabOffset.z = 0f;
			Rigidbody2D body = target.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.isKinematic = true;
				body.velocity = Vector2.zero;
			}
		}
	}
}
