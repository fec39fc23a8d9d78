/*
 * Runs the frying close-up. GetIntroPan swaps the visible scene to the pan, starts smoke and
 * builds a new physics sprite for the touched food, with a material that blends its fresh and
 * fried textures. GetIntroPanNoFood makes the same swap and sets Frying without building food.
 * Update rocks the pan and pulses the button. While Frying, it counts down a 15-second timer,
 * blends the food and progress materials, and calls FinishFry at zero. FinishFry restores the
 * kitchen view, resets timer and materials, and moves any food under the kitchen's food parent
 * with normal physics.
 */
using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
    public class KitchenPanManager : MonoBehaviour
    {
        #region Zoom location

        public KitchenController KitchenController;
        public PanListener PanListener;

        #endregion

        public PhysicsMaterial2D PhysicMaterial;
        public ParticleSystem Smoke;
        public GameObject KitchenPan;
        public GameObject OnButton;
        public GameObject VitroFire;
        public GameObject Progress;

        public bool Frying;

        #region Private Fields

        private bool Adjust;
        private bool Scaling = true;
        private float AdjustSpeed = 1f;
        /// <summary>
        /// Fry countdown in seconds; FryFood treats exactly 15.0 as the first frying frame, so
        /// FinishFry resets it to exactly 15f.
        /// </summary>
        private float Timer = 15f;
        /// <summary>
        /// 1f means "not started"; the intro methods and AdjustFood replace it with the current
        /// time, and FinishFry puts the marker back.
        /// </summary>
        private float StartTime = 1f;
        private GameObject FoodToFry;
        /// <summary>
        /// Uniform local scale given to the food once it returns to the kitchen.
        /// </summary>
        private float Scale = 0.308f;

        #endregion

        private void Update()
        {
            PanMovement();
            ButtonScaling();
            AdjustFood();
            FryFood();
        }

        private void ButtonScaling()
        {
            if (Scaling)
            {
                // ExtendedMethods.PingPong over 1.0 to 1.1, driven by a tenth of the seconds since
                // StartTime; it runs until FinishFry clears Scaling.
                float ButtonScale = ExtendedMethods.PingPong((Time.timeSinceLevelLoad - StartTime) / 10.0f, 1.0f, 1.1f);
                OnButton.transform.localScale = new Vector3(ButtonScale, ButtonScale, 1.0f);
            }
        }

        private void PanMovement()
        {
            // Mathf.PingPong(t * 3, 4) swings the z angle between 0 and 4 degrees, each sweep
            // taking 4/3 s.
            KitchenPan.transform.eulerAngles = new Vector3(KitchenPan.transform.eulerAngles.x, KitchenPan.transform.eulerAngles.y, Mathf.PingPong(Time.timeSinceLevelLoad * 3, 4));
        }

        public void GetIntroPan()
        {
            AudioEngine.Sound("Game/05K").SetFormat(AudioFormat.aif).Play();
            AudioEngine.StopSound(KitchenController.Animal.ToString());
            AudioEngine.Voice("Other/63").SetFormat(AudioFormat.mp3).Play();

            KitchenController.Components.KitchenParent.SetActive(false);
            KitchenController.Components.PanParent.SetActive(true);
            KitchenController.Components.CharactersParent.SetActive(false);

            KitchenController.Components.InterfaceManager.ActivatePanButton();

            // Only the first intro after a reset sets the start time, since FinishFry restores the
            // 1.0f marker.
            if (StartTime == 1.0f)
            {
                StartTime = Time.timeSinceLevelLoad;
            }

            // Sorting order 200 keeps the smoke drawn above the food sprite at 150.
            Smoke.GetComponent<Renderer>().sortingOrder = 200;
            var em = Smoke.emission;
            em.enabled = true;
            Smoke.Play();

            InstantiateInteractablePanFood();
        }

        public void GetIntroPanNoFood()
        {
            AudioEngine.Sound("Game/05K").SetFormat(AudioFormat.aif).Play();
            AudioEngine.StopSound(KitchenController.Animal.ToString());
            AudioEngine.Voice("Other/63").SetFormat(AudioFormat.mp3).Play();
            KitchenController.Components.KitchenParent.SetActive(false);
            KitchenController.Components.PanParent.SetActive(true);
            KitchenController.Components.CharactersParent.SetActive(false);
            Frying = true;

            KitchenController.Components.InterfaceManager.ActivatePanButton();

            if (StartTime == 1.0f)
            {
                StartTime = Time.timeSinceLevelLoad;
            }
        }

        /// <summary>
        /// Builds a fresh food object named after the touched model's Objective, with the
        /// FreshFried sprite and a 0.66 s up and down bounce. It gets its own tag and layer, a
        /// collider that ignores the fridge door, and a 5-mass rigidbody whose 0.001 gravity scale
        /// makes it barely sink. The field is cleared while the object is set up and assigned only
        /// at the end.
        /// </summary>
        private void InstantiateInteractablePanFood()
        {
            FoodModel Model = KitchenController.Components.InteractionManager.FoodTouched;
            GameObject FoodToFryAtPan = new GameObject(Model.Objective);
            SpriteRenderer FoodSprite = FoodToFryAtPan.AddComponent<SpriteRenderer>();
            FoodToFryAtPan.transform.position = new Vector3(0, 0, 0);
            EnhacementBouncing EnhacementBouncing = FoodToFryAtPan.AddComponent<EnhacementBouncing>();
            EnhacementBouncing.timeUp = 0.66f;
            EnhacementBouncing.timeDown = 0.66f;
            EnhacementBouncing.toAdd = Vector3.up;
            FoodSprite.sprite = Model.FreshFried;

            FoodSprite.sortingOrder = 150;
            FoodToFryAtPan.tag = "KitchenFoodFried";
            FoodToFryAtPan.layer = LayerMask.NameToLayer("NoMyself");
            // Added after the sprite is set, so Unity shapes the polygon from that sprite.
            FoodToFryAtPan.AddComponent<PolygonCollider2D>();
            IgnoreCollision IgnoreCollision = FoodToFryAtPan.AddComponent<IgnoreCollision>();
            IgnoreCollision.SetIgnoreCollider(KitchenController.Components.FridgeManager.fridgeDoor.GetComponent<Collider2D>());
            IgnoreCollision.objectToIgnore = KitchenController.Components.FridgeManager.fridgeDoor;
            KitchenController.Components.InteractionManager.GetPhysicsMaterial("Frictionless");
            FoodToFryAtPan.AddComponent<Rigidbody2D>();
            FoodToFryAtPan.GetComponent<Rigidbody2D>().mass = 5;
            FoodToFryAtPan.GetComponent<Rigidbody2D>().angularDrag = 4;
            FoodToFryAtPan.GetComponent<Rigidbody2D>().gravityScale = 0.001f;
            FoodToFryAtPan.GetComponent<Rigidbody2D>().interpolation = RigidbodyInterpolation2D.Interpolate;
            FoodToFryAtPan.GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

            FoodToFry = null;

            // The shader blends _MainTex (fresh) into _SecondTex (fried), and FryFood drives the
            // mix through "_Blend".
            FoodToFryAtPan.GetComponent<Renderer>().material = new Material(Shader.Find("RalrezoHome/BlendTexture"));
            FoodToFryAtPan.GetComponent<Renderer>().material.SetTexture("_MainTex", Model.FreshFried.texture);
            FoodToFryAtPan.GetComponent<Renderer>().material.SetTexture("_SecondTex", Model.Fried.texture);

            FoodToFry = FoodToFryAtPan;
        }

        /// <summary>
        /// Places the food at the model's fry position, then eases rotation and scale toward
        /// FryAngle and FryScale with factor (now - StartTime) * AdjustSpeed * 2; at speed 1 they
        /// reach the target 0.5 s after StartTime. Depth and sorting order then come from the
        /// kitchen settings.
        /// </summary>
        private void AdjustFood()
        {
            if (!Adjust)
                return;

            if (StartTime == 1.0f)
            {
                StartTime = Time.timeSinceLevelLoad;
            }

            FoodModel Model = KitchenController.Components.InteractionManager.FoodTouched;
            FoodToFry.transform.position = Model.FryPosition;
            FoodToFry.transform.eulerAngles = Vector3.Lerp(FoodToFry.transform.eulerAngles, Model.FryAngle, (Time.timeSinceLevelLoad - StartTime) * AdjustSpeed * 2);
            FoodToFry.transform.localScale = Vector2.Lerp(FoodToFry.transform.localScale, new Vector2(Model.FryScale.x, Model.FryScale.y), (Time.timeSinceLevelLoad - StartTime) * AdjustSpeed * 2);
            FoodToFry.transform.localPosition = new Vector3(FoodToFry.transform.localPosition.x, FoodToFry.transform.localPosition.y, KitchenController.FoodDepth);
            FoodToFry.GetComponent<SpriteRenderer>().sortingOrder = KitchenController.FoodSortingOrder;
        }

        private void FryFood()
        {
            if (Frying)
            {
                if (Timer == 15.0f)
                {
                    // Starts the looping sound under key "fry", which FinishFry stops by the same
                    // key.
                    AudioEngine.Sound("Game/06K", "fry").Loop(true).SetFormat(AudioFormat.aif).Play();
                }

                Timer -= Time.deltaTime;

                if (FoodToFry != null)
                {
                    // The smoke follows the food while it fries.
                    Smoke.transform.position = FoodToFry.transform.position;

                    // Eases the food toward the fried texture with factor elapsed/500, e.g. 0.02
                    // of the remaining gap per frame 10 s after StartTime.
                    FoodToFry.GetComponent<Renderer>().material.SetFloat("_Blend", Mathf.Lerp(FoodToFry.GetComponent<Renderer>().material.GetFloat("_Blend"), 1f, (Time.timeSinceLevelLoad - StartTime) / 500));
                }

                // The progress bar's "_Blend" eases toward 10 with factor elapsed/200, e.g. 0.1 of
                // the gap per frame 20 s after StartTime.
                Progress.GetComponent<Renderer>().material.SetFloat("_Blend", Mathf.Lerp(Progress.GetComponent<Renderer>().material.GetFloat("_Blend"), 10, (Time.timeSinceLevelLoad - StartTime) / 200));
                if (Timer <= 0 && Frying)
                {
                    FinishFry();
                }
            }
        }

        /// <summary>
        /// Clearing Frying stops FryFood from calling this again. Timer, StartTime and the progress
        /// material are reset so the next fry starts from the beginning, and the kitchen,
        /// characters and menu button are restored.
        /// </summary>
        public void FinishFry()
        {
            AudioEngine.StopSound("fry");
            AudioEngine.Sound("Game/07K").SetFormat(AudioFormat.aif).Play();
            KitchenController.Components.InterfaceManager.backToKitchenPan.enabled = false;
            Scaling = false;
            Smoke.Stop();
            Frying = false;

            Progress.GetComponent<Renderer>().material.SetFloat("_Pulse", 1.0f);
            StartTime = 1.0f;
            Progress.GetComponent<Renderer>().material.SetFloat("_Pulse", 0.0f);
            Progress.GetComponent<Renderer>().material.SetFloat("_Blend", 0f);
            Timer = 15f;
            KitchenController.Components.InteractionManager.ObjectTouched = null;

            KitchenController.Components.PanParent.SetActive(false);
            KitchenController.Components.KitchenParent.SetActive(true);
            KitchenController.Components.CharactersParent.SetActive(true);
            KitchenController.Components.CharacterManager.mouthOpened = false;

            // The food is moved under the kitchen's food parent at its local origin, with full
            // gravity, zero velocity, the "Normal" physics material and the stored Scale.
            if (FoodToFry != null)
            {
                Adjust = true;
                FoodToFry.GetComponent<Rigidbody2D>().gravityScale = 1;
                FoodToFry.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                FoodToFry.transform.parent = KitchenController.Components.FoodParent.transform;
                FoodToFry.transform.localPosition = Vector3.zero;
                FoodToFry.GetComponent<Collider2D>().sharedMaterial = KitchenController.Components.InteractionManager.GetPhysicsMaterial("Normal");
                FoodToFry.GetComponent<Rigidbody2D>().interpolation = RigidbodyInterpolation2D.None;
                FoodToFry.GetComponent<Rigidbody2D>().sleepMode = RigidbodySleepMode2D.StartAwake;
                FoodToFry.transform.localScale = new Vector2(Scale, Scale);
            }

            Adjust = false;
            // The pan drops its reference, so the next GetIntroPan builds a new food object.
            FoodToFry = null;
            StartTime = 1.0f;

            KitchenController.Components.InterfaceManager.backToKitchenPan.enabled = true;
            KitchenController.Components.InterfaceManager.ActivateMenuButton();
        }
    }
}
