using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L20
{
	/// <summary>
	/// Finger dragging of tagged objects. DragRaycast, called every frame, finds the tagged object
	/// under the finger, picks it up on touch, pulls it towards the finger (speed, damping) while
	/// held, and raises onMouseUp with it on release.
	/// </summary>
	public class DragSystem : MonoBehaviour
	{
		public delegate void DragHandler(GameObject dragged);

		public static event DragHandler onMouseUp;

		private float _speed = 100f;
		private float _damping = 10f;
		private GameObject _dragged;
		private Vector3 _offset;

		public GameObject Dragged { get { return _dragged; } }

		public void SetSpeed(float speed)
		{
			_speed = speed;
		}

		public void SetDamping(float damping)
		{
			_damping = damping;
		}

		public RaycastHit2D DragRaycast(string[] tags)
		{
			RaycastHit2D result = new RaycastHit2D();
			if (Camera.main == null)
			{
				return result;
			}
			Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			point.z = 0f;

			RaycastHit2D[] hits = Physics2D.RaycastAll(point, Vector2.zero);
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].collider != null && hasTag(tags, hits[i].collider.tag))
				{
					result = hits[i];
					break;
				}
			}

			if (_dragged == null)
			{
				if (Input.GetMouseButtonDown(0) && result.collider != null)
				{
					_dragged = result.collider.gameObject;
					_offset = _dragged.transform.position - point;
					_offset.z = 0f;
				}
				return result;
			}

			if (Input.GetMouseButton(0))
			{
				Vector3 target = point + _offset;
				target.z = _dragged.transform.position.z;
				// Moves a speed-limited, damped step towards the finger.
				float step = Mathf.Min(1f, Time.deltaTime * _damping);
				Vector3 move = (target - _dragged.transform.position) * step;
				float max = _speed * Time.deltaTime;
				if (move.magnitude > max)
				{
					move = move.normalized * max;
				}
				_dragged.transform.position += move;
			}
			else
			{
				GameObject released = _dragged;
				_dragged = null;
				if (onMouseUp != null)
				{
					onMouseUp(released);
				}
			}
			return result;
		}

		private static bool hasTag(string[] tags, string tag)
		{
			if (tags == null || tags.Length == 0)
			{
				return true;
			}
			for (int i = 0; i < tags.Length; i++)
			{
				if (tags[i] == tag)
				{
					return true;
				}
			}
			return false;
		}
	}
}
