/*
 * Runs the microwave close-up. Every frame, Update eases the main camera between its starting view
 * and a zoomed view on ObjectToFocus, pulses the power button, slides the door and advances any
 * cook in progress. GetIntroMicrowave starts the zoom-in and locks character movement.
 * PowerMicrowave sets Cooking, after which CookFood counts a ten-second timer, blends the food
 * material and at zero starts FinishCook or FinishNoFood. Those coroutines and FinishInterface
 * stop the sound and smoke, zoom out and open the door, and EnableFoodInteraction later releases
 * the food and closes the door. cameraTime and startTime share 1.0f as a "not started" marker, and
 * stopped blocks a second cook until ResetVariables or EnableFoodInteraction clears it.
 */
using Belsadex.Bravetor.Core.Audio;
using System.Collections;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
    public class KitchenMicrowaveManager : MonoBehaviour
    {
        #region Camera

        /// <summary>
        /// zoomIn and zoomOut are moving states handled by DoZoom; noneIn and noneOut are rest
        /// states reached when the orthographic size lands exactly on its target, and ButtonScaling
        /// pulses the button only in the two "In" states.
        /// </summary>
        public enum CameraState { zoomIn, zoomOut, noneIn, noneOut };
        [HideInInspector]
        public CameraState cameraState = CameraState.noneOut;

        #endregion

        #region Zoom location

        public KitchenController KitchenController;
        public MicrowaveListener MicrowaveListener;
        /// <summary>
        /// DoZoom multiplies this by elapsed seconds and divides by 15, so at 1.0 the lerp factor
        /// reaches 1 after 15 seconds; because each frame lerps from the current value, the view
        /// gets visibly close much sooner.
        /// </summary>
        public float ZoomSpeed = 1.0f;

        #endregion

        /// <summary>
        /// CheckDoor reads this every frame to slide the door open or shut.
        /// </summary>
        [HideInInspector]
        public bool DoorOpened;

        [HideInInspector]
        public bool Cooking;
        public TextMesh Counter;
        public ParticleSystem smoke;
        public GameObject Door;
        public GameObject Wheel;
        public GameObject OnButton;
        public HintBubble Balloon;

        #region Private Fields

        /// <summary>
        /// Set when a cook ends (Step1Cook, FinishInterface); while true, PowerMicrowave refuses to
        /// start and both finish coroutines do nothing.
        /// </summary>
        private bool stopped;
        bool scalingButton = true;
        /// <summary>
        /// Countdown in seconds. CookFood also treats exactly 10.0 as the first cooking frame for
        /// starting the loop sound, so every reset writes exactly 10.0f.
        /// </summary>
        private float timer = 10.0f;
        /// <summary>
        /// Time the current zoom began; 1.0f means "not started", and DoZoom replaces it with the
        /// current time on the zoom's first frame.
        /// </summary>
        private float cameraTime = 1.0f;
        /// <summary>
        /// Reference time for the button pulse, the door slide and the food blend, reset when a new
        /// phase begins so those lerps count from zero.
        /// </summary>
        private float startTime = 1.0f;
        public GameObject ObjectToFocus;
        /// <summary>
        /// Local x distance the door slides left of InitPosition when open.
        /// </summary>
        public float DoorDistance;
        public float OrtographicZoom;
        private Vector3 InitPosition;
        private Vector3 InitCameraPosition;
        private float InitCameraOrtographic;

        public enum ButtonState { scalingUp, scalingDown, none }

        #endregion

        /// <summary>
        /// Captures the closed door position and the starting camera view once, so zoom-out and
        /// door-close can return to them; Door and a main camera must exist by then.
        /// </summary>
        private void Start()
        {
            InitPosition = Door.transform.localPosition;
            InitCameraPosition = Camera.main.transform.position;
            InitCameraOrtographic = Camera.main.orthographicSize;
        }

        private void Update()
        {
            DoZoom();
            ButtonScaling();
            CheckDoor();
            CookFood();
        }

        public void ResetVariables()
        {
            // cameraTime gets the current time rather than the 1.0f marker, so DoZoom uses it
            // directly as the start of the next zoom.
            startTime = Time.timeSinceLevelLoad;
            cameraTime = Time.timeSinceLevelLoad;
            stopped = false;
            scalingButton = true;
        }

        public void GetIntroMicrowave()
        {
            // The pan's listener collider stays off while this view is open; GetOutMicrowave,
            // Step3Cook and FinishInterface turn it back on.
            KitchenController.Components.PanManager.PanListener.GetComponent<Collider2D>().enabled = false;
            cameraState = CameraState.zoomIn;

            AudioEngine.Sound("Game/08K").SetFormat(AudioFormat.aif).Play();
            AudioEngine.Voice("Other/64").SetFormat(AudioFormat.mp3).Play();

            KitchenController.Components.InterfaceManager.ActivateMicrowaveButton();
            KitchenController.Components.CharacterManager.animator.SetTrigger("StandBy");
            KitchenController.Components.InteractionManager.CanMove = false;
            Balloon.gameObject.SetActive(false);
            ResetVariables();
        }

        /// <summary>
        /// Leaving has three outcomes. While cooking, FinishInterface ends the cook at once. When
        /// idle with food inside, it zooms out, opens the door and re-enables the food's collider
        /// and interaction. When idle and empty, it zooms out, restores movement and hides the
        /// balloon.
        /// </summary>
        public void GetOutMicrowave()
        {
            if (Cooking)
            {
                if (MicrowaveListener.FoodToCook != null || MicrowaveListener.FoodToCook == null)
                {
                    // FinishInterface re-enables the pan collider itself, so returning here skips
                    // only the shared last line.
                    FinishInterface();
                    return;
                }
            }

            if (!Cooking && MicrowaveListener.FoodToCook != null)
            {
                cameraState = CameraState.zoomOut;
                ResetVariables();
                OpenDoor();
                MicrowaveListener.FoodToCook.GetComponent<Collider2D>().enabled = true;
                KitchenController.Components.InteractionManager.EnableInteraction();
            }

            if (!Cooking && MicrowaveListener.FoodToCook == null)
            {
                cameraState = CameraState.zoomOut;
                KitchenController.Components.InteractionManager.CanMove = true;
                ResetVariables();
                Balloon.gameObject.SetActive(false);
            }

            KitchenController.Components.PanManager.PanListener.GetComponent<Collider2D>().enabled = true;
        }

        /// <summary>
        /// Each frame lerps size and position from their current values by a factor that grows with
        /// elapsed time: at ZoomSpeed 1, after 3 s it moves 3/15 = 0.2 of the remaining gap. Once
        /// the factor reaches 1, Lerp returns the target exactly, which meets the equality check
        /// that ends the zoom.
        /// </summary>
        private void DoZoom()
        {
            if (cameraState == CameraState.zoomIn)
            {
                if (cameraTime == 1.0f)
                {
                    cameraTime = Time.timeSinceLevelLoad;
                }

                Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, OrtographicZoom, (Time.timeSinceLevelLoad - cameraTime) * ZoomSpeed / 15);
                Vector3 zoomPosition = ObjectToFocus.transform.position;
                // The camera keeps its original depth and follows the focus object only in x and
                // y.
                zoomPosition.z = InitCameraPosition.z;
                Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, zoomPosition, (Time.timeSinceLevelLoad - cameraTime) * ZoomSpeed / 15);

                if (Camera.main.orthographicSize == OrtographicZoom)
                {
                    cameraState = CameraState.noneIn;
                    // Back to the marker so the next zoom takes a fresh start time.
                    cameraTime = 1.0f;
                }
            }

            if (cameraState == CameraState.zoomOut)
            {
                if (cameraTime == 1.0f)
                {
                    cameraTime = Time.timeSinceLevelLoad;
                }

                Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, InitCameraOrtographic, (Time.timeSinceLevelLoad - cameraTime) * ZoomSpeed / 15);

                Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, InitCameraPosition, (Time.timeSinceLevelLoad - cameraTime) * ZoomSpeed / 15);

                if (Camera.main.orthographicSize == InitCameraOrtographic)
                {
                    cameraState = CameraState.noneOut;
                    cameraTime = 1.0f;
                }
            }
        }

        private void ButtonScaling()
        {
            if (cameraState == CameraState.zoomIn || cameraState == CameraState.noneIn)
            {
                if (!stopped && scalingButton)
                {
                    // Both axes use the same ExtendedMethods.PingPong value over 1.02 to 1.2,
                    // driven by a fifth of the seconds since startTime; CookFood stops this by
                    // clearing scalingButton.
                    OnButton.transform.localScale = new Vector3(ExtendedMethods.PingPong((Time.timeSinceLevelLoad - startTime) / 5, 1.02f, 1.2f), ExtendedMethods.PingPong((Time.timeSinceLevelLoad - startTime) / 5, 1.02f, 1.2f), 0);
                }
            }
        }

        /// <summary>
        /// Refuses to start once the timer has run out or a cook has already stopped; otherwise
        /// sets Cooking, which CookFood acts on every frame, and turns the smoke on.
        /// </summary>
        public void PowerMicrowave()
        {
            if (timer <= 0)
            {
                return;
            }

            if (stopped)
            {
                return;
            }

            Cooking = true;

            var em = smoke.emission;
            em.enabled = true;
            smoke.Play();
        }

        /// <summary>
        /// While Cooking, it stops food dragging, ends the button pulse and eases the button back
        /// to scale 1, counts the timer down onto Counter, and turns the wheel 50 degrees per
        /// second.
        /// </summary>
        public void CookFood()
        {
            if (Cooking)
            {
                KitchenController.Components.InteractionManager.MovingFood = false;
                scalingButton = false;
                OnButton.transform.localScale = Vector3.Lerp(new Vector3(OnButton.transform.localScale.x, OnButton.transform.localScale.y, 1.0f), new Vector3(1, 1, 1), Time.deltaTime * 2);

                // The timer is still exactly 10.0 only before the first subtraction below, so the
                // loop sound keyed "micro" starts once; Step1Cook and FinishInterface stop it by
                // that key.
                if (timer == 10.0f)
                {
                    AudioEngine.Sound("Game/09K", "micro").SetFormat(AudioFormat.aif).Loop(true).SetVolume(0.2f).Play();
                }

                timer -= Time.deltaTime;
                // The value is rounded to a whole number and fills the digit places around the
                // literal colon: 7.6 shows as "00:08" and 10 as "00:10".
                Counter.text = timer.ToString("00:0#");
                Wheel.transform.eulerAngles = new Vector3(Wheel.transform.eulerAngles.x, Wheel.transform.eulerAngles.y, Wheel.transform.eulerAngles.z + Time.deltaTime * 50);

                if (MicrowaveListener.FoodToCook != null)
                {
                    // Eases "_Blend" toward 1 from its current value with factor elapsed/1400, so
                    // 14 s after startTime each frame closes 1% of the remaining gap.
                    MicrowaveListener.FoodToCook.GetComponent<Renderer>().material.SetFloat("_Blend", Mathf.Lerp(MicrowaveListener.FoodToCook.GetComponent<Renderer>().material.GetFloat("_Blend"), 1, (Time.timeSinceLevelLoad - startTime) / 1400));
                }

                if (timer <= 0 && MicrowaveListener.FoodToCook != null)
                {
                    // StartCoroutine runs FinishCook up to its first yield at once, so Step1Cook
                    // clears Cooking in this frame and only one coroutine starts.
                    StartCoroutine(FinishCook());
                    return;
                }
                else
                if (timer <= 0 && MicrowaveListener.FoodToCook == null)
                {
                    StartCoroutine(FinishNoFood());
                }
            }
        }

        private void OpenDoor()
        {
            DoorOpened = true;
            AudioEngine.Sound("Game/11K").SetFormat(AudioFormat.aif).Play();
            MicrowaveListener.Adjust = false;
        }

        private void CloseDoor()
        {
            DoorOpened = false;
            AudioEngine.Sound("Game/11K").SetFormat(AudioFormat.aif).Play();
        }

        /// <summary>
        /// While open, the door slides toward InitPosition.x minus DoorDistance with factor (now -
        /// startTime)/2, arriving 2 s after startTime. The timer and Counter are held at 10 so the
        /// next cook starts fresh. When closed, the door slides back to InitPosition the same way.
        /// </summary>
        private void CheckDoor()
        {
            if (DoorOpened)
            {
                Vector3 DoorDestiny = InitPosition;
                DoorDestiny.x -= DoorDistance;

                Door.transform.localPosition = Vector3.Lerp(Door.transform.localPosition, DoorDestiny, (Time.timeSinceLevelLoad - startTime) / 2);
                Counter.text = "00:10";
                timer = 10.0f;

                if (MicrowaveListener.FoodToCook != null)
                {
                    MicrowaveListener.FoodToCook.transform.position = new Vector3(MicrowaveListener.FoodToCook.transform.position.x, MicrowaveListener.FoodToCook.transform.position.y, -0.01f);
                }

                if (Door.transform.localPosition.x <= DoorDestiny.x)
                {
                    // Once the door has reached its open x, the food is raised to sorting order
                    // 150.
                    MicrowaveListener.FoodToCook.GetComponent<Renderer>().sortingOrder = 150;
                }
                return;
            }
            else
            {
                Door.transform.localPosition = Vector3.Lerp(Door.transform.localPosition, InitPosition, (Time.timeSinceLevelLoad - startTime) / 2);
            }
        }

        /// <summary>
        /// Step1Cook runs immediately, Step2Cook starts the zoom-out 2 s later, and Step3Cook
        /// restores the interface 1 s after that. The door then opens and the food is tagged
        /// "KitchenFoodCooked" with its collider back on.
        /// </summary>
        public IEnumerator FinishCook()
        {
            if (!stopped)
            {
                MicrowaveListener.Adjust = false;
                Step1Cook();
                yield return new WaitForSeconds(2.0f);
                Step2Cook();
                yield return new WaitForSeconds(1.0f);
                Step3Cook();

                OpenDoor();

                MicrowaveListener.FoodToCook.tag = "KitchenFoodCooked";
                MicrowaveListener.FoodToCook.GetComponent<Collider2D>().enabled = true;
            }
        }

        public IEnumerator FinishNoFood()
        {
            if (!stopped)
            {
                timer = 10.0f;
                Step1Cook();
                yield return new WaitForSeconds(2.0f);
                // Shows the reset timer minus the last frame time, e.g. 10 - 0.016 rounds to
                // "00:10".
                Counter.text = (timer - Time.deltaTime).ToString("00:0#");
                Step2Cook();
                yield return new WaitForSeconds(1.0f);
                Step3Cook();
            }
        }

        #region Private Methods

        /// <summary>
        /// Ends the cook: stops the loop and smoke, marks it stopped, disables the back control
        /// while the sequence runs and frees movement.
        /// </summary>
        private void Step1Cook()
        {
            AudioEngine.StopSound("micro");
            AudioEngine.Sound("Game/10K").SetFormat(AudioFormat.aif).Play();
            smoke.Stop();
            stopped = true;
            Cooking = false;
            KitchenController.Components.InterfaceManager.backToKitchenMicrowave.enabled = false;
            KitchenController.Components.InteractionManager.CanMove = true;
        }

        private void Step2Cook()
        {
            // Without the marker reset, DoZoom would reuse an old start time, the factor would
            // already be 1 or more, and the camera would snap out instead of easing.
            cameraTime = 1.0f;
            KitchenController.Components.CharacterManager.animator.enabled = true;
            cameraState = CameraState.zoomOut;
        }

        private void Step3Cook()
        {
            KitchenController.Components.InterfaceManager.ActivateMenuButton();
            KitchenController.Components.InterfaceManager.backToKitchenMicrowave.enabled = true;
            // A new startTime makes the door slide and the button timing count from now.
            startTime = Time.timeSinceLevelLoad;
            KitchenController.Components.PanManager.PanListener.GetComponent<Collider2D>().enabled = true;
            Balloon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Performs Step1Cook, Step2Cook and Step3Cook at once with no waits, resets the timer and
        /// counter, and opens the door and marks the food cooked when food is present.
        /// </summary>
        public void FinishInterface()
        {
            smoke.Stop();
            AudioEngine.StopSound("micro");
            AudioEngine.Sound("Game/10K").SetFormat(AudioFormat.aif).Play();
            stopped = true;
            Cooking = false;
            KitchenController.Components.InterfaceManager.backToKitchenMicrowave.enabled = false;
            KitchenController.Components.InteractionManager.CanMove = true;
            timer = 10.0f;
            cameraTime = 1.0f;
            KitchenController.Components.CharacterManager.animator.enabled = true;
            cameraState = CameraState.zoomOut;
            Counter.text = (timer - Time.deltaTime).ToString("00:0#");

            KitchenController.Components.InterfaceManager.backToKitchenMicrowave.enabled = true;
            KitchenController.Components.InterfaceManager.ActivateMenuButton();

            if (MicrowaveListener.FoodToCook != null)
            {
                OpenDoor();
                MicrowaveListener.FoodToCook.tag = "KitchenFoodCooked";
                MicrowaveListener.FoodToCook.GetComponent<Collider2D>().enabled = true;
            }

            startTime = Time.timeSinceLevelLoad;
            KitchenController.Components.PanManager.PanListener.GetComponent<Collider2D>().enabled = true;
            Balloon.gameObject.SetActive(true);
        }

        #endregion

        /// <summary>
        /// Hands the food back to the kitchen: it sets depth and sorting, makes its body
        /// non-kinematic, restores unit scale and clears FoodToCook, so repeat calls return early.
        /// It then clears stopped so a new cook can start, and closes the door with a fresh
        /// startTime so the door slides shut.
        /// </summary>
        public void EnableFoodInteraction()
        {
            if (MicrowaveListener.FoodToCook == null)
                return;

            MicrowaveListener.FoodToCook.transform.position = new Vector3(MicrowaveListener.FoodToCook.transform.position.x, MicrowaveListener.FoodToCook.transform.position.y, -0.01f);
            MicrowaveListener.FoodToCook.transform.localPosition = new Vector3(MicrowaveListener.FoodToCook.transform.localPosition.x, MicrowaveListener.FoodToCook.transform.localPosition.y, KitchenController.FoodDepth);
            MicrowaveListener.FoodToCook.GetComponent<SpriteRenderer>().sortingOrder = KitchenController.FoodSortingOrder;
            MicrowaveListener.FoodToCook.GetComponent<Rigidbody2D>().isKinematic = false;
            MicrowaveListener.FoodToCook.GetComponent<SpriteRenderer>().sortingOrder = 150;
            MicrowaveListener.FoodToCook.transform.localScale = new Vector3(1, 1, 1);

            MicrowaveListener.FoodToCook = null;

            stopped = false;
            startTime = Time.timeSinceLevelLoad;

            CloseDoor();
            MicrowaveListener.ResetStartTime();
        }
    }
}
