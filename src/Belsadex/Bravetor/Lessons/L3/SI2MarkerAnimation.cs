/*
 * Moves a correctly chosen toy into its marker slot over about two seconds, shrinking it on the
 * way, then destroys it, marks the slot and calls m_callback. type and toy must be set before
 * init, because init reads both.
 */
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L3
{
    public class SI2MarkerAnimation : MonoBehaviour
    {
        public delegate void callBackInstrumentAnimation();
        public int type { get; set; }
        private Vector3 _originalPos, _targetPos;
        private Vector3 _originalScale, _targetScale;
        private float _time;
        private MarkerManager _marker;
        private MarkerMovement mm;
        public Toy toy;

        public callBackInstrumentAnimation m_callback;

        // Star the animations setting the positions and scales
        public void init(MarkerManager marker, int current, int[] order)
        {

            _marker = marker;

            _originalPos = transform.localPosition;
            _originalScale = transform.localScale;
            // The target scale is 0.15, but x keeps the sign of the original so a mirrored toy
            // stays mirrored.
            _targetScale = new Vector3(_originalScale.x > 0.0f ? 0.15f : -0.15f, 0.15f, 0.15f);
            _time = 0.0f;

            _targetPos = _marker.GetElementPos(type);
            // Copying the target z makes the lerp move only in x and y.
            _originalPos.z = _targetPos.z;

            toy.enabled = false;
            toy.GetComponent<Collider2D>().enabled = false;
            if (SI2Controller.instance.currentElement != 5)
            {
                _marker.ShowMarker();
            }
            else
            {
                _marker.ShowMarkerFinal();
            }
        }

		// Unity calls this method every frame update
        void Update()
        {
            // Halving deltaTime means _time reaches 0.97 after about 1.94 s.
            _time += (Time.deltaTime / 2.0f);
            if (_time < 0.0f)
            {
                return;
            } 

            // The target is read again each frame, so the toy follows the slot if the marker
            // moves.
            _targetPos = _marker.GetElementPos(type);
            transform.localPosition = Vector3.Lerp(_originalPos, _targetPos, _time);
            transform.localScale = Vector3.Lerp(_originalScale, _targetScale, _time);


            if (_time > 0.970f) {
                GetComponent<Renderer>().enabled = false;
                // Destroy takes effect at the end of the frame, so the lines below still run, and
                // Update does not run again, so the callback fires once.
                Destroy(gameObject);
                _marker.MarkElement(type);
                if (m_callback != null)
                {
                    m_callback();
                }
            }


        }

     


    }
}
