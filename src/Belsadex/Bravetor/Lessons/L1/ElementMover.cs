/*
 * Lets the player drag 2D physics objects. Each frame while nothing is held, a press on a collider
 * in raycastLayer grabs the collider's parent, whose Rigidbody2D is made kinematic. A held element
 * follows the pointer with its rotation fixed, and its pointer velocity is smoothed into a throw
 * force. It is released, dynamic again, when the touch count is not one. takeElement and
 * dropElement are sent to the components of this GameObject at grab and at release. Nothing runs
 * while Time.timeScale is 0.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L1 {
	public class ElementMover : MonoBehaviour {

		private const float RAYCAST_MAX_DISTANCE = 999f;
		private static Vector3 RAYCAST_DIRECTION = new Vector3(0, 0, 1);		

		public LayerMask raycastLayer;
		public Transform elementTaken;
		public Rigidbody2D elementTakenRigidbody;
		
		private Vector2 force;
		private Vector2 _lastPosition;
		private Vector3 _eulerAngle;
		private bool firstTime;

		void Awake(){
			firstTime = true;
			_eulerAngle = Vector3.zero;
		}

		void Update () {
			if(Time.timeScale == 0){
				return;
			}

			if(elementTaken == null){
				checkTakeElements();
			}
			else{
				moveElement();
			}
		}
		
		void moveElement(){
			// Holding needs exactly one touch; zero or several touches release the element, clear
			// its motion and push it with seven times the tracked velocity.
			if(Input.touchCount != 1){
				elementTakenRigidbody.isKinematic = false;
				elementTakenRigidbody.velocity = Vector2.zero;
				elementTakenRigidbody.angularVelocity = 0;
				elementTakenRigidbody.AddForce(force*7);

				SendMessage("dropElement", elementTaken.gameObject, SendMessageOptions.DontRequireReceiver);

				elementTaken = null;
				firstTime = true;
				return;
			}
			
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			pos.z = elementTaken.position.z;
			
			elementTaken.position = pos;

			// Velocity in world units per second; the first frame after a grab counts as zero.
			Vector2 speed = firstTime? Vector2.zero: (Vector2)pos - _lastPosition;
			speed/=Time.deltaTime;	
			
			
			// A zero component or a change of direction takes the new speed at once. Otherwise the
			// new speed is blended in with a weight of deltaTime × 20, capped at 1; at 60 fps the
			// weight is about 0.33, so force becomes 0.33 × speed + 0.67 × force.
			if(force.x == 0 || force.x*speed.x <0){
				force.x = speed.x;
			}
			else{
				float lerpTime = Time.deltaTime * 20;
				if(lerpTime > 1){
					lerpTime = 1;
				}
				force.x = speed.x*lerpTime + force.x*(1-lerpTime);
			}
			
			if(force.y == 0 || force.y*speed.y <0){
				force.y = speed.y;
			}
			else{
				float lerpTime = Time.deltaTime * 20;
				if(lerpTime > 1){
					lerpTime = 1;
				}
				force.y = speed.y*lerpTime + force.y*(1-lerpTime);
			}
			
			_lastPosition = pos;

			// Keeps the rotation recorded at grab or set by setAngle.
			elementTaken.eulerAngles = _eulerAngle;

			firstTime = false;
		}
		
		public void checkTakeElements(){
			if(!Input.GetMouseButtonDown(0)){
				return;
			}		
			
			Vector3 raycastStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D[] raycastHit = Physics2D.RaycastAll(raycastStartPosition , RAYCAST_DIRECTION, RAYCAST_MAX_DISTANCE, raycastLayer.value);
			
			if(raycastHit == null || raycastHit.Length == 0){
				return;
			}

			// With several hits, the hit whose parent has the smallest z is taken.
			RaycastHit2D hit = raycastHit[0];
			if(raycastHit.Length > 1){
				float minDepth = Mathf.Infinity;
				foreach(RaycastHit2D h in raycastHit){
					Transform parent = h.collider.transform.parent;
					float z = parent.position.z;
					if(z < minDepth){
						minDepth = z;
						hit = h;
					}
				}
			}
			
			// Only a collider whose parent has a Rigidbody2D can be grabbed.
			elementTakenRigidbody = hit.collider.transform.parent.GetComponent<Rigidbody2D>();
			if(elementTakenRigidbody == null){
				return;
			}

			elementTaken = hit.collider.transform.parent;
			_eulerAngle.z = elementTaken.eulerAngles.z;
			
			force = Vector2.zero;
			_lastPosition = elementTaken.position;

			SendMessage("takeElement", elementTaken.gameObject, SendMessageOptions.DontRequireReceiver);

			elementTaken.GetComponent<Rigidbody2D>().isKinematic = true;
		}		
		
		public void setAngle(float angle){
			_eulerAngle.z = angle;
		}

	    /*
     	* restart Elements Mover
     	*/
		public void restart(){
			_eulerAngle = Vector3.zero;
			force = Vector2.zero;
			// The last position is kept only while an element is held.
			if(elementTaken != null){
				_lastPosition = elementTaken.position;
			}
		}

	}
}
