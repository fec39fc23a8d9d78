/*
 * Runs a kitchen lesson in which a randomly chosen character asks for foods one at a time and the
 * player answers with the fridge, microwave and pan managers. Awake builds the lookup tables and
 * spawns the character. Start then fills the marker strip with random foods, picks the first
 * wanted food and plays the intro voices, after which the fridge opens and the first objective
 * begins. MH1Voices reads animal, gender, wantedFood, cookType and timesLeft from this controller
 * to pick its clips, and the G, E, B, CU, CO and FA overrides return how long their voices take.
 * After the fifth call to Correct, Finish records a win and calls GoToMenu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Belsadex.Bravetor.Lessons;
using Belsadex.Bravetor.Lessons.MH;
using Belsadex.Bravetor.Lessons.L21;

namespace Belsadex.Bravetor.Lessons.L5
{
    /// <summary>
    /// Lesson messages go to the inherited _gameManager by name through SendMessage.
    /// </summary>
    public class MH1Controller : GameController
    {
        /// <summary>
        /// Gap in seconds inserted between consecutive clips when the voice schedules below are
        /// built.
        /// </summary>
        private const float TIME_BETWEEN_SOUNDS = 0.25f;

        public MarkerManager markerManager;
        public KitchenInterfaceManager kitchenInterfaceManager;
        public KitchenInteractionManager kitchenInteractionManager;
        public KitchenFridgeManager kitchenFridgeManager;
        public KitchenMicrowaveManager kitchenMicrowaveManager;
        public KitchenPanManager kitchenPanManager;
        public KitchenCharacterManager kitchenCharacterManager;
        public MH1Voices Voices;
        /// <summary>
        /// setRandomAnimal overwrites this in Awake, so the inspector value only matters before
        /// then.
        /// </summary>
        public Character animal = Character.Lisa;
        /// <summary>
        /// setGender derives this from animal; MH1Voices.wrongVoice picks clips by it.
        /// </summary>
        public Gender gender = Gender.Female;
        public FoodConfig foodConfig;
        public Transform foodParent;
        /// <summary>
        /// setRandomMarkerItems looks up every KitchenFood value from 0 to 9 here, so each of them
        /// needs an entry with a sprite.
        /// </summary>
        public List<MarkerFood> markerFood = new List<MarkerFood>();
        /// <summary>
        /// Counts down in Correct after each new pick. With 4 at the start, the fifth Correct
        /// brings it to -1 and triggers Finish.
        /// </summary>
        [HideInInspector] public int timesLeft = 4;
        /// <summary>
        /// B1 indexes this list by (int)wantedFood, so its order must follow the KitchenFood enum.
        /// makeDictionaries keys it by name, so the names must be unique.
        /// </summary>
        public List<Food> food = new List<Food>();
        public PhysicsMaterial2D flyPhysic;
        public GameObject kitchenParent;
        public GameObject panParent;
        public GameObject charactersParent;
        public KitchenFood wantedFood;
        public CookType cookType;
        public GameObject balloon;
        public Color outlineColor;

        private Dictionary<KitchenFood, Sprite> markerFoodDictionary = new Dictionary<KitchenFood, Sprite>();
        private Dictionary<KitchenFood, Food> foodDictionary = new Dictionary<KitchenFood, Food>();
        /// <summary>
        /// Marker slots that can still become the wanted food. SetWantedFood removes one per call,
        /// so only the first five marker elements are ever asked for.
        /// </summary>
        private List<int> intsChoosed = new List<int>() { 0, 1, 2, 3, 4 };

        private Color backgroundColor;
        private Color lineColor;
        private Color menageColor;
        private GameObject background;
        private GameObject[] menage;
        private GameObject character;

        /// <summary>
        /// The channels are on a 0–255 scale and are divided by 255 in RGBToUnityColor. Alpha keeps
        /// the constructor default of 1.
        /// </summary>
        private Color backgroundColorBilly = new Color(76, 216, 255);
        private Color lineColorBilly = new Color(79, 223, 253);
        private Color menageColorBilly = new Color(89, 173, 247);
        private Color backgroundColorCowy = new Color(76, 216, 255);
        private Color lineColorCowy = new Color(79, 223, 253);
        private Color menageColorCowy = new Color(89, 173, 247);
        private Color backgroundColorElliot = new Color(76, 216, 255);
        private Color lineColorElliot = new Color(79, 223, 253);
        private Color menageColorElliot = new Color(89, 173, 247);
        private Color backgroundColorLisa = new Color(76, 216, 255);
        private Color lineColorLisa = new Color(79, 223, 253);
        private Color menageColorLisa = new Color(89, 173, 247);

        private float enhancementTime;
        /// <summary>
        /// Lets Update fire the Show trigger once, on the first frame.
        /// </summary>
        private bool showedUp = false;

        /// <summary>
        /// The order matters: init finds the scene objects setColors needs, the dictionaries must
        /// exist before Start reads them, and the character is instantiated here so Start and
        /// Update can use it.
        /// </summary>
        public void Awake()
        {
            init();
            makeDictionaries();
            setRandomAnimal();
            setGender();
            instantiateAnimal();
        }

        /// <summary>
        /// setRandomMarkerItems must run before SetWantedFood, because SetWantedFood matches enum
        /// names against the sprite names written onto the marker images.
        /// </summary>
        void Start()
        {
            setRandomMarkerItems();
            SetWantedFood();
            Register(5);
            setColors();
            StartCoroutine(introVoice());
            showUpMove();
            UtilSound.PlaySoundIDLoop("Game/KM1", "Background", ".aif", 0.8f);
        }

        void Update()
        {
            if (!showedUp)
            {
                character.GetComponent<Animator>().SetTrigger("Show");
                showedUp = true;
            }

            // Runs every frame after the first, keeping the appliance outline in step with what is
            // being dragged.
            setOutline();
        }

        /// <summary>
        /// Example: if Other/1 lasts 3 s and Other/24 lasts 2 s, Other/24 starts at 3.25 s and the
        /// lesson starts at 3.25 + 2.25 = 5.5 s.
        /// </summary>
        IEnumerator introVoice()
        {
            float delay = UtilSound.PlayVoice("Other/1", 111, ".wav").length + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(introVoicePart2), delay));
            delay += UtilSound.getAudioLength("Other/24", ".wav") + TIME_BETWEEN_SOUNDS;
            yield return new WaitForSeconds(delay);
            this._gameManager.SendMessage("StartLesson");
            NewObjective();
            // The fridge stays shut until both intro clips have finished and the first objective
            // is live.
            openFridgeDoor();
        }

        void introVoicePart2()
        {
            UtilSound.PlayVoice("Other/24", 111, ".wav");
        }

        void openFridgeDoor()
        {
            kitchenFridgeManager.SetCanOpen(true);
            kitchenFridgeManager.CheckDoor();
        }

        /// <summary>
        /// Editor-only helper that copies each food's enum name into nameOfFood.
        /// </summary>
        [ContextMenu("Name List")]
        void nameList()
        {
            for(int i = 0 ; i < food.Count ; i++)
            {
                food[i].nameOfFood = food[i].name.ToString();
            }
        }

        /// <summary>
        /// The background and the two menage objects are found by scene name, and setColors later
        /// reads their renderers.
        /// </summary>
        void init()
        {
            panParent.SetActive(false);
            menage = new GameObject[2];
            background = GameObject.Find("Background");
            menage[0] = GameObject.Find("MenageTop");
            menage[1] = GameObject.Find("MenageBottom");
        }

        public void NewObjective()
        {
            // Needs an entry in words_L5 for every food that SetWantedFood can pick.
            this._gameManager.SendMessage("StartObjective", LessonObjectiveWords.words_L5[wantedFood]);
        }

        /// <summary>
        /// Starts bouncing on the first fridge item and the first foodParent child whose object
        /// name equals the wanted food's enum name. Items that were already placed elsewhere are
        /// not searched.
        /// </summary>
        void enhancement()
        {
            for(int i = 0 ; i< kitchenFridgeManager.food.Length ; i++)
            {
                if (kitchenFridgeManager.food[i].name == wantedFood.ToString())
                {
                    kitchenFridgeManager.food[i].GetComponent<EnhacementBouncing>().StartBouncing();
                    break;
                }
            }

            for(int j = 0 ; j < foodParent.childCount ; j++)
            {
                if (foodParent.GetChild(j).gameObject.name == wantedFood.ToString())
                {
                    foodParent.GetChild(j).gameObject.GetComponent<EnhacementBouncing>().StartBouncing();
                    break;
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each KitchenFood may appear only once in
        /// each inspector list.
        /// </summary>
        void makeDictionaries()
        {
            for(int i = 0 ; i < markerFood.Count ; i++)
            {
                markerFoodDictionary.Add(markerFood[i].name, markerFood[i].sprite);
            }

            for (int i = 0 ; i < food.Count ; i++)
            {
                foodDictionary.Add(food[i].name, food[i]);
            }
        }

        void setRandomAnimal()
        {
            animal = LessonCharacters.GetRandomCharacter(new[]{ Character.Billy, Character.Cowy, Character.Elliot, Character.Lisa});
        }

        void setGender()
        {
            // A character not listed here keeps the current gender.
            switch(animal)
            {
                case Character.Billy:
                    gender = Gender.Male;
                    break;
                case Character.Cowy:
                    gender = Gender.Female;
                    break;
                case Character.Elliot:
                    gender = Gender.Male;
                    break;
                case Character.Lisa:
                    gender = Gender.Female;
                    break;
            }
        }

        void instantiateAnimal()
        {
                // The clone is renamed to the bare animal name so that showUpMove can switch on
                // character.name.
                character = Instantiate(ResourcesMgr.instance.LoadFromBundle<GameObject>(animal.ToString(), Model.Bundle.Type.other));
                character.SetActive(false);
                character.name = animal.ToString();
                character.transform.parent = charactersParent.transform;
                character.SetActive(true);
        }

        /// <summary>
        /// Billy and Elliot slide in with tweens, while Cowy and Lisa are placed directly at their
        /// final spots.
        /// </summary>
        void showUpMove()
        {
            switch(character.name)
            {
                case "Billy":
                    billyShowUp();
                    break;
                case "Elliot":
                    elliotShowUp();
                    break;
                case "Cowy":
                    cowyShowUp();
                    break;
                case "Lisa":
                    lisaShowUp();
                    break;
            }
        }

        void billyShowUp()
        {
            character.transform.localPosition = new Vector3(-33.3f, 5, 0);
            // Billy starts far to the left at x -33.3, eases in for 2 s, then billyShowUp2 settles
            // him at a spot that depends on the aspect ratio.
            character.transform.DOLocalMove(new Vector3(-5.78f, 0.07f,0), 2f, false).SetEase(Ease.OutCubic).OnComplete(billyShowUp2);
        }

        void billyShowUp2()
        {
            // 1.38 separates 4:3 (about 1.33) from 16:9 (about 1.78). The two conditions are
            // complementary, so exactly one branch runs.
            if (KitchenRepositionScreen.aspect <= 1.38f)           // Resolution 4:3
            {
                character.transform.DOLocalMove(new Vector3(-3.27f, -1.63f,0), 2.2f, false).SetEase(Ease.InCubic);
            }

            if (KitchenRepositionScreen.aspect > 1.38f)             // Resolution 16:9
            {
                character.transform.DOLocalMove(new Vector3(-3.67f, -1.68f,0), 2.2f, false).SetEase(Ease.InCubic);
            }
        }

        void cowyShowUp()
        {
            if (KitchenRepositionScreen.aspect <= 1.38f)    // Resolution 4:3
            {
                character.transform.localPosition = new Vector3(-3.55f, -2.75f, 0);
            }

            if (KitchenRepositionScreen.aspect > 1.38f)     // Resolution 16:9
            {
                character.transform.localPosition = new Vector3(-3.7f, -2.8f, 0);
            }
        }

        void elliotShowUp()
        {
            if (KitchenRepositionScreen.aspect <= 1.38f)    // Resolution 4:3
            {
                character.transform.localPosition = new Vector3(-25.2f, -4.04f, 0);
            }

            if (KitchenRepositionScreen.aspect > 1.38f)     // Resolution 16:9
            {
                character.transform.localPosition = new Vector3(-25f, -4.09f, 0);
            }

            // Only x is tweened, sliding from about -25 to -1.7 over 5 s while y keeps the
            // aspect-specific value.
            character.transform.DOLocalMoveX(-1.7f, 5f, false).SetEase(Ease.OutSine);
        }

        void lisaShowUp()
        {
            if (KitchenRepositionScreen.aspect <= 1.38f)    // Resolution 4:3
            {
                character.transform.localPosition = new Vector3(-3.65f, -4.17f, 0);
            }

            if (KitchenRepositionScreen.aspect > 1.38f)     // Resolution 16:9
            {
                character.transform.localPosition = new Vector3(-3.9f, -4.3f, 0);
            }
        }

        #region Objective API
        /// <summary>
        /// Trace: Start uses one of the five picks. Calls 1–4 each pick again and bring timesLeft
        /// to 0. Call 5 finds intsChoosed empty, so SetWantedFood returns early, timesLeft becomes
        /// -1 and Finish runs instead of a new objective.
        /// </summary>
        public IEnumerator Correct()
        {
            this._gameManager.SendMessage("Correct");
            this._gameManager.SendMessage("FinishObjective");
            yield return new WaitForSeconds(3f);
            SetWantedFood();
            timesLeft -= 1;
            if (timesLeft == -1)
            {
                StartCoroutine(Finish());
                yield break;
            }
            NewObjective();
        }

        /// <summary>
        /// Wrong answers outside an active objective, such as during the 3 s pause in Correct, are
        /// not reported.
        /// </summary>
        public void Incorrect()
        {
            if (_gameManager.IsObjectiveInProgress())
            {
                this._gameManager.SendMessage("Incorrect");
            }
        }
        #endregion

        #region MarkerItems
        /// <summary>
        /// Draws distinct KitchenFood values from 0–9 without replacement, one per marker element,
        /// so there can be at most ten elements.
        /// </summary>
        void setRandomMarkerItems()
        {
            List<int> numbersChoosed = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            for (int i = 0; i < markerManager.elements.Count; i++)
            {
                int randomNumber = numbersChoosed[UnityEngine.Random.Range(0, numbersChoosed.Count)];
                numbersChoosed.Remove(randomNumber);

                Sprite spriteRandom;
                markerFoodDictionary.TryGetValue((KitchenFood)randomNumber, out spriteRandom);

                Image _image = markerManager.elements[i].GetComponent<Image>();
                _image.sprite = spriteRandom;
                // Renaming the image to the sprite's name is what lets SetWantedFood and
                // GiveReward find the slot by food name.
                _image.name = spriteRandom.name;
            }
        }

        /// <summary>
        /// Picks a random remaining slot among the first five and sets wantedFood to the enum value
        /// whose name matches that slot's image name, ignoring case.
        /// </summary>
        public void SetWantedFood()
        {
            if (intsChoosed.Count <= 0)
            {
                return;
            }

            int objectIndex = intsChoosed[UnityEngine.Random.Range(0, intsChoosed.Count)];

            foreach (KitchenFood food in Enum.GetValues(typeof(KitchenFood)))
            {
                if (markerManager.elements[objectIndex].name.ToLower() == food.ToString().ToLower())
                {
                    wantedFood = food;
                    // Range(0, 2) on ints yields 0 or 1, so cookType is one of the first two
                    // CookType values.
                    cookType = (CookType)UnityEngine.Random.Range(0, 2);
                }
            }

            // The slot is removed even if no enum name matched, and in that case wantedFood keeps
            // its previous value.
            intsChoosed.Remove(objectIndex);
        }

        /// <summary>
        /// Marks the first marker slot whose name equals the given object name and reports whether
        /// one was found.
        /// </summary>
        public bool GiveReward(string rewardObjectName)
        {
            for (int i = 0; i < markerManager.elements.Count; i++)
            {
                if (markerManager.elements[i].name == rewardObjectName)
                {
                    markerManager.MarkElement(i);
                    return true;
                }
            }
            return false;
        }

        #endregion MarkerItems

        /// <summary>
        /// The win counter starts at 1 on the first finish and increments on later ones.
        /// </summary>
        public IEnumerator Finish()
        {
            this._gameManager.SendMessage("FinishLesson");

            if (!PlayerPrefs.HasKey("Game1Wins"))
            {
                PlayerPrefs.SetInt("Game1Wins", 1);
            }
            else
            {
                PlayerPrefs.SetInt("Game1Wins", PlayerPrefs.GetInt("Game1Wins") + 1);
            }

            // Gravity now points along +x and stays that way until ExitGame restores it to (0,
            // -9.81). The food colliders are disabled next.
            Physics2D.gravity = new Vector2(9.8f, 0);

            for (int i = 0; i < foodParent.childCount; i++)
            {
                foodParent.transform.GetChild(i).GetComponent<Collider2D>().enabled = false;
            }

            markerManager.ShowMarkerFinal();
            kitchenInteractionManager.enabled = false;
            kitchenFridgeManager.CloseDoor();

            // The wait differs per character. An unlisted character gets no wait and goes straight
            // to GoToMenu.
            switch (animal)
            {
                case Character.Billy:
                    yield return new WaitForSeconds(14.5f);
                    break;
                case Character.Cowy:
                    yield return new WaitForSeconds(11f);
                    break;
                case Character.Elliot:
                    yield return new WaitForSeconds(12f);
                    break;
                case Character.Lisa:
                    yield return new WaitForSeconds(11f);
                    break;
            }
            GoToMenu();
        }

        public void GoToMenu()
        {
            BackPressed();
        }

        /// <summary>
        /// Restores normal downward gravity after leaving, so the sideways gravity set in Finish
        /// does not carry over.
        /// </summary>
        public override void ExitGame()
        {
            _gameManager.Exit();
            Physics2D.gravity = new Vector2(0, -9.81f);
            AppController.GetInstance().ExitGame(true);
        }

        #region Colors
        /// <summary>
        /// The per-character palettes are converted from 0–255 values before they are applied.
        /// </summary>
        void setColors()
        {
            switch(animal)
            {
                case Character.Billy:
                    backgroundColor = RGBToUnityColor(backgroundColorBilly);
                    lineColor = RGBToUnityColor(lineColorBilly);
                    menageColor = RGBToUnityColor(menageColorBilly);
                    break;
                case Character.Cowy:
                    backgroundColor = RGBToUnityColor(backgroundColorCowy);
                    lineColor = RGBToUnityColor(lineColorCowy);
                    menageColor = RGBToUnityColor(menageColorCowy);
                    break;
                case Character.Elliot:
                    backgroundColor = RGBToUnityColor(backgroundColorElliot);
                    lineColor = RGBToUnityColor(lineColorElliot);
                    menageColor = RGBToUnityColor(menageColorElliot);
                    break;
                case Character.Lisa:
                    backgroundColor = RGBToUnityColor(backgroundColorLisa);
                    lineColor = RGBToUnityColor(lineColorLisa);
                    menageColor = RGBToUnityColor(menageColorLisa);
                    break;
            }

            // sharedMaterial changes the material asset itself, so every renderer that shares it
            // gets the new colours.
            background.GetComponent<Renderer>().sharedMaterial.SetColor("_BackgroundColor", backgroundColor);
            background.GetComponent<Renderer>().sharedMaterial.SetColor("_LineColor", lineColor);

            for (int i = 0 ; i < menage.Length ; i++)
            {
                // .material gives each menage renderer its own material instance, so only these
                // two objects change.
                menage[i].gameObject.GetComponent<Renderer>().material.SetColor("_Color", menageColor);
            }
        }
        #endregion

        /// <summary>
        /// Shows the microwave outline for Cooked or the pan outline for Fried while the wanted
        /// food (tag KitchenFood) is held. Releasing the mouse hides both.
        /// </summary>
        void setOutline()
        {
            if (kitchenInteractionManager.ObjectTouched == null)
            {
                return;
            }

            if (wantedFood.ToString() == kitchenInteractionManager.ObjectTouched.name)
            {
                if (cookType == CookType.Cooked)
                {
                    if (kitchenInteractionManager.ObjectTouched.tag == "KitchenFood")
                    {
                        kitchenMicrowaveManager.MicrowaveListener.outline.SetActive(true);
                    }
                }
                    
                if (cookType == CookType.Fried)
                {
                    if (kitchenInteractionManager.ObjectTouched.tag == "KitchenFood")
                    {
                        kitchenPanManager.PanListener.outline.SetActive(true);
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                kitchenMicrowaveManager.MicrowaveListener.outline.SetActive(false);
                kitchenPanManager.PanListener.outline.SetActive(false);
            }
        }

        #region GetFoodSprites
        /// <summary>
        /// These four lookups assume the food has an entry in foodDictionary; otherwise _food stays
        /// null and reading the sprite throws.
        /// </summary>
        public Sprite GetFoodSprite(KitchenFood nameOfFood)
        {
            Food _food;
            foodDictionary.TryGetValue(nameOfFood, out _food);
            Sprite spriteFoodFresh = _food.fresh;  
            return spriteFoodFresh;
        }

        public Sprite GetCookedFoodSprite(KitchenFood nameOfFood)
        {
            Food _food;
            foodDictionary.TryGetValue(nameOfFood, out _food);
            Sprite spriteFoodCooked = _food.cooked;
            return spriteFoodCooked;
        }

        public Sprite GetPanFoodSprite(KitchenFood nameOfFood)
        {
            Food _food;
            foodDictionary.TryGetValue(nameOfFood, out _food);
            Sprite spriteFoodFresh = _food.freshPan;  
            return spriteFoodFresh;
        }

        public Sprite GetFriedFoodSprite(KitchenFood nameOfFood)
        {
            Food _food;
            foodDictionary.TryGetValue(nameOfFood, out _food);
            Sprite spriteFoodFresh = _food.fried;  
            return spriteFoodFresh;
        }
        #endregion

        /// <summary>
        /// Only r, g and b are scaled. Example: (76, 216, 255) becomes about (0.298, 0.847, 1.0),
        /// and alpha is left as it is.
        /// </summary>
        private Color RGBToUnityColor( Color color)
        {
            color.r = color.r / 255;
            color.b = color.b / 255;
            color.g = color.g / 255;
            return color;
        }

        public void ChooseFood()
        {
            StartCoroutine(choosedFood());
        }

        /// <summary>
        /// The food is read 0.4 s after the call, then Other/51 plays, and the food's own topic
        /// clip starts once Other/51 ends.
        /// </summary>
        public IEnumerator choosedFood()
        {
            yield return new WaitForSeconds(.4f);
            string food = kitchenInteractionManager.objectEnum.ToString();
            yield return new WaitForSeconds(UtilSound.PlayVoiceLength("Other/51", 11, ".wav"));
            Voices.SelectedFood(food);
        }

        public void playBell()
        {
            UtilSound.PlayGlobalSound("Ting", 111, 1f);
        }

        /// <summary>
        /// Example: if part 1 lasts 2 s and Ting lasts 0.5 s, the bell rings at 2.25 s and the food
        /// name at 3.0 s. The returned 3.0 is when the food name starts, not when it ends.
        /// </summary>
        public override float G1()
        {
            float t = MH1Voices.instance.wantFoodVoiceG1Part1() + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(playBell), t));
            t += UtilSound.getSoundLength("Ting") + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(MH1Voices.instance.wantFoodVoicePart2), t));
            return t;
        }

        public override float G2()
        {
            float t = MH1Voices.instance.wantFoodVoiceG2Part1() + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(playBell), t));
            t += UtilSound.getSoundLength("Ting") + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(MH1Voices.instance.wantFoodVoicePart2), t));
            return t;
        }

        /// <summary>
        /// No gap follows part 1 here. Part 3 is scheduled after the food name's length plus the
        /// gap, but the returned time still stops at the start of the food name.
        /// </summary>
        public override float G3()
        {
            float t = MH1Voices.instance.wantFoodVoiceG3Part1();
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(playBell), t));
            t += UtilSound.getSoundLength("Ting") + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(MH1Voices.instance.wantFoodVoicePart2), t));
            float t2 = t + MH1Voices.instance.wantFoodVoicePart2Length() + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(new SimpleFunction(MH1Voices.instance.wantFoodVoiceG3Part3), t2));
            return t;
        }

        /// <summary>
        /// Bounces the wanted food only while the microwave holds nothing to cook.
        /// </summary>
        public override float E1()
        {
            if (kitchenMicrowaveManager.MicrowaveListener.FoodToCook == null)
            {
                enhancement();
            }
                

            return 0;
        }

        /// <summary>
        /// Shows the fresh sprite of the wanted food in the balloon. The food-list index relies on
        /// that list being in enum order.
        /// </summary>
        public override float B1()
        {
            balloon.GetComponent<HintBubble>().SetSprite(food[(int)wantedFood].fresh, "OceanBalloon");            
            balloon.GetComponent<HintBubble>().enabled = true;
            return 0;
        }

        public override float B2()
        {          
            return 0;
        }

        public override float CU1(int timesWrong)
        {
            return Voices.cheerUpVoice() + TIME_BETWEEN_SOUNDS;
        }

        /// <summary>
        /// The reward coroutine starts at the same moment as the voice, and only the voice length
        /// is returned.
        /// </summary>
        public override float CO1(int timesRight)
        {
            float t = Voices.rightVoice();
            StartCoroutine(kitchenCharacterManager.giveReward());
            return t;
        }

        public override float FA1(int timesWrong)
        {
            return Voices.wrongVoice() + TIME_BETWEEN_SOUNDS;
        }

        /// <summary>
        /// Inspector pairing of a food with its marker sprite, fed into markerFoodDictionary.
        /// </summary>
        [Serializable]
        public class MarkerFood
        {
            public KitchenFood name;
            public Sprite sprite;
        }

        /// <summary>
        /// Inspector record of the four sprites for one food, looked up by name through
        /// foodDictionary.
        /// </summary>
        [Serializable]
        public class Food
        {
            [HideInInspector]
            public string nameOfFood; 
            public KitchenFood name;
            public Sprite fresh;
            public Sprite cooked;

            public Sprite freshPan;
            public Sprite fried;

        }
    }
}
