/*
 * While the controller is playing and the primary button is held, this sets the current toy's
 * velocity toward the pointer each frame. A drag starts only if the press lands within 1.5 units
 * of the toy. Any failed condition ends the drag, and if a drag was active, the toy's velocity is
 * divided by 8.
 */
namespace Belsadex.Bravetor.Lessons.L3
{
	using UnityEngine;

	public class MoveToyWithFinger : MonoBehaviour
	{
		const float MAX_INVERSE_TIME = 1f;
		bool touching;

		void noTouching () {
			if (touching) {
				var t = SI2Controller.instance.toy;
				if (t) {
					t.GetComponent<Rigidbody2D> ().velocity /= 8;
				}
			}
			touching = false;
		}

		void Update () {
			if (SI2Controller.instance.state != SI2Controller.EState.playing) {
				noTouching ();
				return;
			}
			var ti = SI2Controller.instance.toy;
			if (!ti) {
				noTouching ();
				return;
			}
			if (!Input.GetMouseButton (0)) {
				noTouching ();
				return;
			}
			if (!ti.allowMove) {
				noTouching ();
				return;
			}
			var mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Vector2 dir = (Vector2)mousePos - (Vector2)ti.transform.position;

			// The grab radius is 1.5 units. Once touching is set, the pointer may move farther
			// away and still keep dragging.
			if (!touching && dir.magnitude > MAX_INVERSE_TIME * 1.5f) return;
			touching = true;

			// Any collider on the segment between the toy and the pointer cancels the drag for
			// this frame.
			var hits = Physics2D.RaycastAll (ti.transform.position, dir, dir.magnitude);
			if (hits.Length > 0) {
				touching = false;
				return;
			}

			SI2Controller.instance.lastMoveBabyWithTap = Time.time;
			// When the current velocity plus the offset would exceed 20, the velocity is left
			// unchanged.
			if ((ti.GetComponent<Rigidbody2D> ().velocity + dir).magnitude > 20)
				return;
			// The velocity is 8 times the offset, with the vertical part capped at ±8. For
			// example, an offset of (1, 1.5) gives (8, 12), which becomes (8, 8).
			var vel = dir * 8f;
			if (vel.y > 8) {
				vel.y = 8;
			} else if (vel.y < -8) {
				vel.y = -8;
			}
			ti.GetComponent<Rigidbody2D> ().velocity = vel;
		}
	}
}
