/*
 * Shakes the parent rigidbody with device motion. Each frame, the change in accelerometer x and y
 * since the last frame, times 10000, is applied as a force, so a still device applies none.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L1 {
    public class Pinata : MonoBehaviour
    {
        const float MAX_ANGLE = 45;
        public float velocity;
        public bool directionRight;

        float lastAccelerationX;
        float lastAccelerationY;

        // Use this for initialization
        void Awake()
        {
            lastAccelerationX = Input.acceleration.x;
            lastAccelerationY = Input.acceleration.y;
        }

        // Update is called once per frame
        void Update()
        {
            float diffAccelerationX = Input.acceleration.x - lastAccelerationX;
            lastAccelerationX = Input.acceleration.x;

            float diffAccelerationY = Input.acceleration.y - lastAccelerationY;
            lastAccelerationY = Input.acceleration.y;

            // For example, a change of 0.01 in x gives a force of 100 on x; the parent must have a
            // Rigidbody2D.
            transform.parent.GetComponent<Rigidbody2D>().AddForce(new Vector2(diffAccelerationX*10000, diffAccelerationY*10000));
        }
    }
}
