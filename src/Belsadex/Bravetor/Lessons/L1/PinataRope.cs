/*
 * Draws a rope made of physics segments. Start frees every segment's rigidbody constraints so the
 * segments can swing, and each frame every LineRenderer draws from the previous segment, or from
 * anchorPoint for the first one, to its own position. The line renderers must therefore be ordered
 * from the anchor outward.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L1 {
    public class PinataRope : MonoBehaviour
    {
        public Transform anchorPoint;
        public Rigidbody2D[] segmentsRigidBody;
        public LineRenderer[] segmentsLineRenderer;
		
		// Use this for initialization
		void Start () {
			for(int i = 0; i < segmentsRigidBody.Length; i++){
				segmentsRigidBody[i].constraints = RigidbodyConstraints2D.None;
			}
		}
		
		// Update is called once per frame
		void Update () {
			for(int i = 0; i < segmentsLineRenderer.Length; i++){
				if(i != 0){
					segmentsLineRenderer[i].SetPosition(0, segmentsLineRenderer[i-1].transform.position);
					segmentsLineRenderer[i].SetPosition(1, segmentsLineRenderer[i].transform.position); 
				}
				else{
					segmentsLineRenderer[i].SetPosition(0, anchorPoint.position);
					segmentsLineRenderer[i].SetPosition(1, segmentsLineRenderer[i].transform.position); 
				}
			}
		}
    }
}
