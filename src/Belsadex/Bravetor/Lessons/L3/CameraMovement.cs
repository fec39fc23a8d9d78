/*
 * Moves the main camera upward at cameraSpeed units per second until it reaches
 * maximumCameraHeight. Movement only starts once waitFor has finished its delay. While the
 * controller is in the playing state, the camera instead tracks the toy's height. firstStart or
 * resetMovement must be called to start the delay.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L3
{
	public class CameraMovement : MonoBehaviour
	{
		public float maximumCameraHeight = 9.5f;
		public float cameraSpeed = 2f;
		public bool waited;
		public Vector3 offsetCamera = Vector3.zero;
    public bool calledAFKCounting = true;
    public bool cameraIsOnTop;

    private const float WAIT_SECONDS_INIT_FIRST_TIME = 2f;
    private const float WAIT_SECONDS_INIT = 0.5f;
    private Transform cameraTransform;
		private bool firstTime;

    private void Awake ()
    {
			firstTime = true;
    }

    public void firstStart()
    {
			StartCoroutine(waitFor());
    }

		void Update ()
		{
			CallAFK ();
		}

		void LateUpdate ()
		{
			doMovement ();
		}

		IEnumerator waitFor()
    {
			// The first wait lasts 2 seconds and every later wait lasts 0.5 seconds, because
			// firstTime is cleared as soon as the first wait ends.
			yield return new WaitForSeconds(firstTime?WAIT_SECONDS_INIT_FIRST_TIME:WAIT_SECONDS_INIT);
			firstTime = false;
			waited = true;
    }

    public void doMovement()
    {
			// Nothing here clears waited, so a later resetMovement only re-arms cameraIsOnTop and
			// re-runs the timer.
			if (!waited) return;
			if (!cameraIsOnTop) {
				cameraTransform = Camera.main.transform;
				cameraTransform.position += new Vector3(0, (cameraSpeed * Time.deltaTime), 0);
			
				// With cameraSpeed 2 and a maximum of 9.5, a camera starting at y = 0 reaches the
				// top after about 4.75 seconds.
				if (cameraTransform.position.y >= maximumCameraHeight) {
					cameraIsOnTop = true;
				}
			}

			if (SI2Controller.instance.state == SI2Controller.EState.playing) {
				cameraIsOnTop = false;
				// This overwrites the climb step. x comes from the offset, y is the toy's y plus
				// the offset clamped to 0–10, and z is fixed at -50. Clearing cameraIsOnTop keeps
				// the climb step running every frame, but it is replaced here.
				cameraTransform.position = new Vector3(offsetCamera.x, Mathf.Clamp(SI2Controller.instance.toy.transform.position.y + offsetCamera.y, 0, 10), -50);
			}

		}

    public void CallAFK()
    {
			// Once the camera is on top and the flag is false, it stays false; in every other case
			// it is forced back to true.
			if (cameraIsOnTop && !calledAFKCounting) return;
			calledAFKCounting = true;
    }

		public void resetMovement()
		{
			cameraIsOnTop = false;
			StartCoroutine(waitFor());
		}
  
	}
}
