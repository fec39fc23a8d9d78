/*
 * Lets the player pull a pinata rope by its end. A press on a collider in layerRaycast grabs it;
 * while the button is held, the rope end follows the pointer; on release, a stretch beyond 4.3
 * units pushes the end back toward the anchor. Awake lowers the joint anchor on screens wider than
 * 4:3. finish removes the end's collider, after which Update raises the anchor until it passes y =
 * 20 and the component then destroys itself.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L1 {
    public class PinataMover : MonoBehaviour
    {
        private const float RAYCAST_MAX_DISTANCE = 999f;

		private bool _taken = false;

		public GameObject pinata;
        public LayerMask layerRaycast;
        public Transform firstRopePoint;
        public Transform lastRopePoint;
        public bool hideRope = false;

        private Vector2 offset;

		private static Vector3 RAYCAST_DIRECTION = new Vector3(0, 0, 1);		

		void Awake(){
            adjustRopoPos();
        }

        void adjustRopoPos()
        {
            float maxHeight = 10;

            // Wider screens lower the anchor. For example, at 16:9 maxHeight is 13.333 / 1.778 ≈
            // 7.5, diffSize is 2.5 and the anchor drops by 0.375; at 4:3 or narrower it stays
            // where it is.
            if (Common.ASPECT_RATIO > 13.333333F/10F)
            {
                maxHeight = 13.333333F / Common.ASPECT_RATIO ;
            }

            float diffSize = 10 - maxHeight;
            
            HingeJoint2D joint = firstRopePoint.GetComponent<HingeJoint2D>();
            Vector2 pos = joint.connectedAnchor;

            pos.y -= diffSize * 0.15f;
            joint.connectedAnchor = pos;

        }
		
		void Update(){
            if (hideRope)
            {
                hiddingRope();
                return;   //lo oculta y no puede seguir haciendo lo de abajo.
            }

            if(_taken){
				movePinata();
			}
			else{
				checkTake();
			}
		}
		
		void checkTake(){
			if(!Input.GetMouseButtonDown(0)){
				return;
			}	
			
            Vector3 raycastStartPosition = Util.getRaicastStartPosition(Input.mousePosition);
			RaycastHit2D[] raycastHit = Physics2D.RaycastAll(raycastStartPosition, RAYCAST_DIRECTION, RAYCAST_MAX_DISTANCE, layerRaycast.value);
			
			if(raycastHit == null || raycastHit.Length == 0){
				return;
			}
			
			
			// The offset uses the first hit returned, and is measured from the pinata's position,
			// not from the rope end.
			offset = raycastHit[0].point;
			offset.x -= pinata.transform.position.x;
			offset.y -= pinata.transform.position.y;
			_taken = true;
		}
		
		void movePinata(){    
			if(!Input.GetMouseButton(0)){
				soltar();
				return;
			}

			Vector3 position = lastRopePoint.position;
            float cameraWidth = 2 * Camera.main.orthographicSize * Common.ASPECT_RATIO;
            
            // Maps the pointer's screen fraction, centered on 0, to the camera's width and height
            // without using the camera's position, so the result matches world points only for a
            // camera centered on the origin.
            position.x = ((Input.mousePosition.x / Screen.width) - 0.5f)*cameraWidth - offset.x;
            position.y = ((Input.mousePosition.y / Screen.height) - 0.5f)*2 * Camera.main.orthographicSize - offset.y;
			
			lastRopePoint.position = position;
					
		}

		void soltar(){
			_taken= false;
			
			// A release within 4.3 units of the anchor adds no force.
			float distance = Vector3.Distance(firstRopePoint.position, lastRopePoint.position);
			if(distance < 4.3f){
				return;
			}
			
			Vector2 direction = firstRopePoint.position - lastRopePoint.position;
			distance -= 4.3f;
			
			// The arc tangent loses the quadrant; the sign flip when the rope end lies right of the
			// anchor points the force from the rope end toward the anchor. It divides by zero when
			// direction.x is 0.
			float arcTan = Mathf.Atan(direction.y/direction.x);
			
			direction.x = Mathf.Cos(arcTan)* distance;
			direction.y = Mathf.Sin(arcTan)* distance;
			
			if(firstRopePoint.position.x < lastRopePoint.position.x){
				direction.x *= -1;
				direction.y *= -1;
			}
			
			// The force grows with the stretch beyond 4.3; for example, a distance of 5.3 gives a
			// force of magnitude 2500.
			lastRopePoint.GetComponent<Rigidbody2D>().AddForce(direction*2500);
        }

         public void finish()
        {
            hideRope = true;
            Destroy(lastRopePoint.GetComponent<Collider2D>());
        }

        void hiddingRope()
        {
            HingeJoint2D joint = firstRopePoint.GetComponent<HingeJoint2D>();
            Vector2 pos = joint.connectedAnchor;
            // The anchor rises 10 units per second.
            pos.y += Time.deltaTime * 10;
            joint.connectedAnchor = pos;

            if (pos.y > 20)
            {
                Destroy(this);
            }
        }

	}
}
