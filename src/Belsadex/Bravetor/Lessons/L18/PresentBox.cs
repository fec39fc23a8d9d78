/*
 * Controls the present that appears after a correct answer. Start hides it and makes it
 * untappable. showPresent(true) moves it into place with sounds and a scale-up, then lets it be
 * pressed once. Opening it plays particles, moves the scene elements out, speaks a line followed
 * by the round's letter, hands over to the paint stage, and finally resets the box for the next
 * round.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.Lessons.L18
{
    public class PresentBox : MonoBehaviour
    {
        public Vector3 openingPosition;
        private Vector3 _initialposition;
        private OpenBoxState _openBoxState;
        private ParticleSystem _particleSystem;
        private bool _canPressBox;
        void Start()
        {
            _particleSystem = transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
            _openBoxState = FindObjectOfType<OpenBoxState>();
            _initialposition = transform.position;
            // Hidden, untappable and not bouncing until showPresent(true) runs.
            GetComponent<BouncingButton>().enabled = false;
            GetComponent<Renderer>().enabled = false;
            GetComponent<BoxCollider2D>().enabled = false;
        }

        /// <summary>
        /// The flag is cleared before opening, so repeated presses start openBox only once per
        /// appearance.
        /// </summary>
        private void buttonDown()
        {
            if (_canPressBox)
            {
                _canPressBox = false;
                StartCoroutine(openBox());
            }
        }

        public IEnumerator showPresent(bool enable)
        {
            if (enable)
            {
                GetComponent<BoxCollider2D>().enabled = true;
                GetComponent<Renderer>().enabled = true;
                // Enabling PresentTimeout starts its spoken prompt and its repeat timer.
                GetComponent<PresentTimeout>().enabled = true;
                transform.DOMove(openingPosition, 0.5f);

                AudioEngine.Sound("Game/PresentAppear", "presentappear")
						   .SetVolume(20f)
						   .Play(false);

                // Waits for the 0.5 s move to finish before the second sound and the growth.
                yield return new WaitForSeconds(0.5f);

                AudioEngine.Sound("Game/BigPresent", "bigpresent")
						   .SetVolume(30f)
						   .Play(false);
                yield return StartCoroutine(presentScaleUp());
                GetComponent<BouncingButton>().enabled = true;
                // Pressing becomes possible only after the present has fully grown.
                _canPressBox = true;
            }
            else
            {
                transform.position = _initialposition;
                GetComponent<BouncingButton>().enabled = false;
                GetComponent<BoxCollider2D>().enabled = false;
                // Resets the scale to the starting size so the next presentScaleUp grows it from
                // the same point.
                gameObject.transform.localScale = Vector3.one * 0.45f;
            }

        }

        /// <summary>
        /// Steps the uniform scale by 0.05 once per frame: 0.45, 0.50 and so on up to about 0.70,
        /// six frames in all, since the next step would reach 0.75, past 0.72.
        /// </summary>
        private IEnumerator presentScaleUp()
        {
            for (float i = 0.45f; i < 0.72f; i += 0.05f)
            {
                Vector3 t = gameObject.transform.localScale;
                t.x = i;
                t.y = i;
                t.z = i;
                gameObject.transform.localScale = t;
                yield return null;
            }
        }

        IEnumerator openBox()
        {
			AudioEngine.Sound("Game/Open", "open")
				.SetVolume(20f)
				.Play(false);

            _particleSystem.Play();
            // Runs on the controller's method to send the scene elements to their outside
            // positions while the particles play.
            StartCoroutine(_openBoxState._controller.moveSceneElements(true));

            yield return new WaitForSeconds(_particleSystem.duration / 3);
			float delay = AudioEngine.Voice("Other/41", string.Empty, ".mp3")
									 .SetPriority(10)
									 .Play(false)
									 .GetLength();
            // The letter voice is started on the controller, 0.3 s after the "Other/41" clip ends.
            _openBoxState._controller.StartCoroutine(Common.functionWithDelay(_openBoxState._controller.playLetterVoice, delay + 0.3f));
            GetComponent<Renderer>().enabled = false;
            // Disabling PresentTimeout stops its Update timer from repeating the prompt.
            GetComponent<PresentTimeout>().enabled = false;
            StartCoroutine(_openBoxState.finishStage());
            // Waits half the particle duration before resetting the box's position, scale and
            // input.
            yield return new WaitForSeconds(_particleSystem.duration / 2);
            StartCoroutine(showPresent(false));



        }
    }
}
