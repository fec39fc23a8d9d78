/*
 * A draggable food piece of one EGame2Figure type. Shake turns its Animator on, fires "shake" and
 * adds an upward impulse. startDisappear removes the piece's physics, then moves it toward a point
 * while shrinking it to zero over the given time, and destroys the GameObject. A disabled collider
 * is turned back on once the piece falls below y = 0.
 */
using UnityEngine;
using Belsadex.Bravetor.Lessons.BP;

namespace Belsadex.Bravetor.Lessons.L1 {
    public class Food : MonoBehaviour
    {
        public EGame2Figure type;
        const float TIME_SHAKE = 7.0f;

        private float _timeisappear;
        private bool disappear;
        private Vector3 _targetPosition;
        private Vector3 _targetScale;
        private Vector3 _originalPosition;
        private Vector3 _originalScale;
        private float _time;

        Animator animator;
        // Use this for initialization
        void Awake() {
            animator = GetComponent<Animator>();
            animator.enabled = false;
        }

        // Update is called once per frame
        void Update() {
            if (disappear) {
                disappearing();
                return;
            }


            if (!GetComponent<Collider2D>().enabled) {
                if (transform.position.y < 0) {
                    GetComponent<Collider2D>().enabled = true;
                }
            }
        }

        public void Shake() {
            animator.enabled = true;
            GetComponent<Animator>().SetTrigger("shake");
            GetComponent<Rigidbody2D>().AddForce(new Vector2(0, 5),ForceMode2D.Impulse);
        }

        public void startDisappear(Vector2 position, float time) {
            _timeisappear = time;
            _originalPosition = transform.position;
            _targetPosition = position;
            _targetPosition.z = transform.position.z;

            _originalScale = transform.localScale;
            _targetScale = Vector3.zero;

            _time = 0;
            // Removing the rigidbody and collider stops physics and dragging from moving the piece
            // during the animation.
            Destroy(GetComponent<Rigidbody2D>());
            Destroy(GetComponent<Collider2D>());
            disappear = true;
        }

        public void disappearing() {
            // Progress grows by deltaTime divided by the duration. For 0.5 s at 60 fps that is
            // about 0.033 per frame, so about 30 frames. A duration of 0 gives infinity, and the
            // piece is destroyed on the first frame.
            _time += Time.deltaTime / _timeisappear;
            if (_time > 1) {
                Destroy(gameObject);
            }
            else{
                this.transform.position = Vector3.Lerp(_originalPosition, _targetPosition, _time);
                this.transform.localScale = Vector3.Lerp(_originalScale, _targetScale, _time);
            }
        }

        void disableAnimator(){
            animator.enabled = false;
        }

    }
}
