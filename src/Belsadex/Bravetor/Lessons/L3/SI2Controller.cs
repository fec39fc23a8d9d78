/*
 * Runs a five-item toy-drop game. A random animal stands at one of three positions, and two toys
 * sit on left and right platforms: the correct one, taken from the marker's order, and a random
 * wrong one. Tapping a platform drops its toy, and finish sends Correct, Incorrect or
 * FinishObjective to the game manager depending on the toy and where it landed. The overridden
 * feedback methods (CO1, FA1, CU1 and the others) play voices and start the restart coroutine,
 * which rebuilds the toys for the next item. The start order is Start, then firstStart through the
 * ShakeTablet effect, then finishIntroVoice. currentElement indexes toysOrder and is advanced in
 * CO1_2.
 */
using UnityEngine;
using System.Collections;
using Belsadex.Bravetor.Lessons.SI;
using Belsadex.Bravetor.Lessons.L3;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Model;


namespace Belsadex.Bravetor.Lessons.L3
{
    /// <summary>
    /// A static instance is set in Awake and cleared in OnDestroy; SI2MarkerAnimation reads
    /// currentElement through it.
    /// </summary>
    public class SI2Controller : GameController
    {
        const float BACK_BUTTON_MARGIN = 0.7f;
        /// <summary>
        /// waitStart means a platform tap is accepted. playing means a toy is already falling, so
        /// further taps are ignored until restart sets waitStart again.
        /// </summary>
        [HideInInspector]
        public enum EState
        {
            waitStart,
            playing
        }
        /// <summary>
        /// This gap is placed between the parts of the G sequences and added to the delays that FA1
        /// and CU1 return.
        /// </summary>
        public const float TIME_BETWEEN_SOUNDS = 0.2f;
        public static SI2Controller instance;
        public EState state;

        public  GameObject platformLeft0;
        public GameObject platformRight1;
        public GameObject[] walls;

        public GameObject[] collisionFinish;
        public Toy toy;
        public Toy toyCorrect;
        public Toy toy0;
        public Toy toy1;
        public MarkerManager marker;
        public Game2Animal animal; // selected animal
        public CameraMovement cameraMovement;
        public SpriteRenderer cheat;
        /// <summary>
        /// A value from 0 to 2 that finish compares with the landing position of the toy; it stays
        /// -1 until the first pick.
        /// </summary>
        public int animalPosition;
        public int timesCorrect = 0;
        /// <summary>
        /// Each entry is cast to EToys in initToys, so the marker's indexes must be valid EToys
        /// values.
        /// </summary>
        public int[] toysOrder { get; set; }
        /// <summary>
        /// Stays unchanged after a wrong answer, so the same correct toy is offered again; reaching
        /// 5 ends the lesson in CO1_3.
        /// </summary>
        public int currentElement { get; set; }

        public Transform toysFather;
        public StarEffectController starEffectController;

        public Game2Animal lisa;
        public Game2Animal billy;
        public Game2Animal cowy;

        public Transform backButttonGameObject;
        public float lastMoveBabyWithTap = 0;

        public float waitIntroVoice = 2f;
        bool isIntroFinished = false;

        public Jai m_jai;
        private Vector2 GRAVITY = new Vector2(0f, -9.8f);
        /// <summary>
        /// A sideways pull that restart assigns to the global 2D gravity.
        /// </summary>
        private Vector2 WIND = new Vector2(9.8f, 0f);

        /// <summary>
        /// Set on the two Incorrect paths of finish; FA1 reads it to choose between the incorrect
        /// and cheer-up voices.
        /// </summary>
        private bool _wrongToy;


        // Unity calls this method once at beginning when it loads the level
        private void Awake()
        {
            instance = this;


            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;

            // Physics2D.gravity is a global setting that outlives the scene, so the normal
            // downward pull is restored on load.
            Physics2D.gravity = GRAVITY;

            // Because -1 is not a valid position, the first setRandomAnimalPosition accepts
            // whatever it draws.
            animalPosition = -1;
        }

  		// Unity calls this method before any Update methods
        void Start()
        {
            // Register / Count stars in this lesson
            Register(5);


            // toysOrder must be filled here, before firstStart runs initToys, because initToys
            // indexes it with currentElement.
            setRandomAnimal();
            setRandomAnimalPosition();
            toysOrder = marker.GetElementIndexes();

            // FindGameObjectsWithTag returns only active objects; the list is cached so restart
            // can switch them off and back on.
            collisionFinish = GameObject.FindGameObjectsWithTag("Collision Finish Desert");

			// firstStart is passed by name as a string, so renaming that method must be matched
			// here. Sorting order 10 puts the effect's sprites at the same order as the toys.
			ShakeTablet shakeTablet = ShakeTablet.createShakeTabletEffect(ElementsGroup.toys, gameObject, "firstStart");
            foreach (SpriteRenderer spriteRenderer in shakeTablet.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.sortingOrder = 10;
            }
        }

        /// <summary>
        /// Two paths lead to finishIntroVoice: the end of the intro voice and the PassGameIntro
        /// callback.
        /// </summary>
        void firstStart(){
            cameraMovement.firstStart();
            AudioEngine.Sound("Game/beginGame").Play();
            SI2Voices.instance.introVoice(finishIntroVoice);
            state = EState.waitStart;
            initToys();

            PassGameIntro passGame = gameObject.AddComponent<PassGameIntro>();
            passGame.init(passGameIntroFunction);
        }

        void finishIntroVoice()
        {
            // Whichever path arrives first starts the lesson; the later call returns here, so
            // StartLesson is sent once.
            if (isIntroFinished)
            {
                return;
            }

            isIntroFinished = true;
            if (_gameManager)
            {
                _gameManager.SendMessage("StartLesson");
                // toyCorrect is already set, because initToys ran in firstStart before either path
                // could fire.
                _gameManager.SendMessage("StartObjective", LessonObjectiveWords.words_L3[toyCorrect.type]);
            }

            
        }

        void passGameIntroFunction()
        {
            finishIntroVoice();
        }

        // sets a random animal
        private void setRandomAnimal()
        {
            // The voice object's animal is set to match, so the G voices name the shown character.
            Character character = LessonCharacters.GetRandomCharacter(new Character[] {Character.Lisa, Character.Billy, Character.Cowy});

            switch (character)
            {
                case Character.Lisa:
                    animal = lisa;
                    break;
                case Character.Billy:
                    animal = billy;
                    break;
                case Character.Cowy:
                    animal = cowy;
                    break;
            }
            SI2Voices.instance.animal = animal.animalName;

            // All three are hidden first and then the chosen one is shown, so exactly one animal
            // is visible.
            lisa.gameObject.SetActive(false);
            cowy.gameObject.SetActive(false);
            billy.gameObject.SetActive(false);

            animal.gameObject.SetActive(true);

        }

        // sets a random position for the animal, different from the previous one
        void setRandomAnimalPosition()
        {
            // Random.Range with ints excludes the upper bound, so draws are 0, 1 or 2. For
            // example, with a previous value of 1, a draw of 1 is rejected and a following 2 is
            // kept.
            int nextAnimalPosition = Random.Range(0, 3);
            while (nextAnimalPosition == animalPosition)
            {
                nextAnimalPosition =  Random.Range(0, 3);
            }
            animalPosition = nextAnimalPosition;
            GetComponent<RandomAnimalPosition>().setPosition(animalPosition);
        }

        void initToys()
        {
            // Destroy takes effect at the end of the frame, so the old toys disappear as the new
            // ones are created.
            if ( toy0 )
                Destroy(toy0.gameObject);
            if (toy1 )
                Destroy(toy1.gameObject);

            toy = null;
            toyCorrect = null;

            // The correct type comes from the marker's order at currentElement; the wrong type
            // comes from the marker's other random index for that element.
            EToys toyCorrectType = (EToys)toysOrder[currentElement]; 
            EToys toyIncorrectType = (EToys) marker.GetOtherRandomIndex (currentElement);

            createToys(toyCorrectType, toyIncorrectType);
        }

        void createToys(EToys correctType, EToys incorrectType)
        {
            // Prefabs are looked up by the EToys member name, so bundle asset names must match the
            // enum. Each prefab is instantiated so the bundle asset itself is never moved.
            GameObject toyCorrectGameObj = ResourcesMgr.instance.LoadFromBundle<GameObject> (correctType.ToString (), Bundle.Type.other);
            toyCorrectGameObj = GameObject.Instantiate (toyCorrectGameObj);
            toyCorrect = toyCorrectGameObj.GetComponent<Toy> ();

            GameObject toyIncorrectGameObj = ResourcesMgr.instance.LoadFromBundle<GameObject> (incorrectType.ToString (), Bundle.Type.other);
            toyIncorrectGameObj = GameObject.Instantiate (toyIncorrectGameObj);
            Toy toyIncorrect = toyIncorrectGameObj.GetComponent<Toy> ();

            // Range(0, 2) gives 0 or 1, an even chance that the correct toy goes on the left.
            bool correctFirst = Random.Range (0, 2) == 0;

            // The voice object is told the target toy so that the G part-two voices name it.
            SI2Voices.instance.toy = toyCorrect.type;
            toyCorrect.restart (correctFirst);
            toyCorrect.isCorrect = true;

            toyIncorrect.restart (!correctFirst);
            toyIncorrect.isCorrect = false;

            // toy0 belongs to the left platform (button 0) and toy1 to the right, matching the
            // flag each toy got in restart.
            toy0 = correctFirst ? toyCorrect : toyIncorrect;
            toy1 = correctFirst ? toyIncorrect : toyCorrect;


            toy0.transform.parent = toysFather;
            toy1.transform.parent = toysFather;

            // Both toys get z -1.5 and sorting order 10 so they draw over the scene.
            toy0.transform.position = new Vector3(toy0.transform.position.x, toy0.transform.position.y, -1.5f);
            toy1.transform.position = new Vector3(toy1.transform.position.x, toy1.transform.position.y, -1.5f);

            toy0.transform.GetComponent<SpriteRenderer>().sortingOrder = 10;
            toy1.transform.GetComponent<SpriteRenderer>().sortingOrder = 10;
        }



        public void backButton()
        {
            BackPressed();
        }
        public override void ExitGame()
        {
            // The back sound plays and the manager exits before the app controller leaves the
            // game.
            AudioEngine.Sound ("General/BACK").Play ();
            if (_gameManager != null)
            {
                _gameManager.Exit ();
            }

            AppController.GetInstance ().ExitGame (true);
        }

        // receive the entry from the button and put in motion the platform as well as the appropiate toys
        void platformButton(int button)
        {
            // A tap counts only while the camera is on top and no toy is already falling.
            if (!cameraMovement.cameraIsOnTop){
                // The platform is outside the sight camera
                return;
            }
            if (state != EState.waitStart)
            {
                return;
            }
            // Setting playing before the drop makes a second tap return at the state check above.
            state = EState.playing;
            // Button 0 selects the left platform and toy0; any other value selects the right.
            GameObject platform = button == 0 ? platformLeft0 : platformRight1;
            toy = button == 0 ? toy0 : toy1;
            // Hiding the platform and making the rigidbody dynamic lets the toy fall under
            // Physics2D.gravity.
            platform.SetActive(false);

            AudioEngine.Sound("Game/openPlatform").Play();

            toy.enabled = true;
            toy.GetComponent<Rigidbody2D>().isKinematic = false;

            // ToyVoice returns the clip length, so the platform voice starts 1 s after the toy
            // name ends.
            float delay = SI2Voices.instance.ToyVoice(toy.type);
            StartCoroutine(Common.functionWithDelay(SI2Voices.PlatformVoice, delay + 1.0f));
        }

        // receive message from platforms with the result
        public void finish(bool correctToy, int toyPosition)
        {
            // Three outcomes: correct toy at the animal's position, correct toy elsewhere, or
            // wrong toy. For example, the correct toy landing at 2 with the animal at 1 goes to
            // wrongPosition.
            toy.GetComponent<Toy>().allowMove = false;
            cameraMovement.waited = false;
            if (correctToy)
            {
                if (toyPosition == animalPosition){

                    rightToy ();
                }
                else //wrong place
                {
                    wrongPosition();
                }
            }
            else //wrong toy
            {

                wrongToy ();
            }
        }

        //manage the result for wrong toy
        void wrongToy()
        {
            _wrongToy = true;
            if (_gameManager != null) {
                _gameManager.SendMessage ("Incorrect");
            }
        }

        //manage the result for wrong position
        void wrongPosition()
        {
            _wrongToy = false;
            if (_gameManager != null) {
                _gameManager.SendMessage ("Incorrect");
            }
        }


        //manage the result for rigth toy and position
        void rightToy()
        {
            // A correct answer both scores and closes the current objective on the manager.
            if (_gameManager)
            {
                _gameManager.SendMessage("Correct");
                _gameManager.SendMessage("FinishObjective");
            }
        }

        void createStarts(Transform objectTransform)
        {
            // The effect moves to the object's x and y but keeps its own z.
            Vector3 position = objectTransform.position;
            position.z = starEffectController.transform.position.z;
            starEffectController.transform.position = position;

            starEffectController.makeStars();
        }

        /// <summary>
        /// Resets the board after each answer. The platforms come back and the finish zones switch
        /// off, then after 1 s the animal moves, the camera resets and new toys are made. The
        /// finish zones come back after the new toys are placed.
        /// </summary>
        IEnumerator restart(bool correct)
        {
            platformLeft0.SetActive(true);
            platformRight1.SetActive(true);
            for (int i = 0; i < collisionFinish.Length ; i++)
            {
                collisionFinish[i].SetActive(false);
            }
            for (int i=0; i < walls.Length; i++) {
                walls[i].GetComponent<Collider2D>().isTrigger = true;
            }
            Physics2D.gravity = WIND;
            state = EState.waitStart;

            for (int i=0; i < walls.Length; i++) {
                walls[i].GetComponent<Collider2D>().isTrigger = false;
            }
            Physics2D.gravity = new Vector2(0f, -9.8f);
            yield return new WaitForSeconds(1.0f);
            // chose random position for animal
            setRandomAnimalPosition();
            cameraMovement.resetMovement();
            initToys();
            // A new objective starts only after a correct answer while items remain. After a wrong
            // answer the same objective continues.
            if ((currentElement < 5) && correct && (_gameManager != null))
            {
                _gameManager.SendMessage("StartObjective", LessonObjectiveWords.words_L3[toyCorrect.type]);
            }
            for (int i = 0; i < collisionFinish.Length ; i++)
            {
                collisionFinish[i].SetActive(true);
            }

            yield return new WaitForSeconds(1.0f);
            // Cleared one second after the new round is set up.
            SI2Voices.instance.bottomVoicePlayed = false;
        }

        void OnDestroy()
        {
            instance = null;
        }

        // show message and return to the main menu
        public IEnumerator finish()
        {
            if (_gameManager != null)
            {
                _gameManager.SendMessage ("FinishLesson");
            }
            // After the manager is told the lesson is finished, it waits 4 s and then leaves
            // through BackPressed.
            yield return new WaitForSeconds (4.0f);
            backButton();
        }

        public AudioSetup playBell()
        {
            AudioSetup sound = AudioEngine.Sound("Ting");
            // The bell is set up with SetFromBundle(false) and returned unplayed so the sequences
            // can place it.
            return sound.SetFromBundle (false);
        }

        public override float G1()
        {
            
            DebugSystem.Log("G1");
            // Plays part one at 0, the bell 0.2 s later, then part two 0.2 s after that. It
            // returns a fixed 0.1 rather than the sequence length, unlike G2 and G3.
            AudioSequence myseq = AudioEngine.VoiceSequence("G1");

            // We need a little extra time between voices
            AudioSetup part1 = SI2Voices.instance.G1Part1();
            AudioSetup sound1 = playBell();
            AudioSetup part2 = SI2Voices.instance.G1Part2();
            myseq.Add(part1, 0.0f).Add(sound1, TIME_BETWEEN_SOUNDS).Add(part2, TIME_BETWEEN_SOUNDS);
            myseq.Play();
            return 0.1f;
        }
        public override float G2()
        {
            
            DebugSystem.Log("G2");
            AudioSequence myseq = AudioEngine.VoiceSequence("G2");

            AudioSetup part1 = SI2Voices.instance.G2Part1();
            AudioSetup sound1 = playBell();
            AudioSetup part2 = SI2Voices.instance.G2Part2();
            myseq.Add(part1, 0.0f).Add(sound1, TIME_BETWEEN_SOUNDS).Add(part2, TIME_BETWEEN_SOUNDS);
            myseq.Play();
            // Returns the full sequence length.
            return myseq.GetLength();
        }
        public override float G3()
        {
            
            DebugSystem.Log("G3");

            AudioSequence myseq = AudioEngine.VoiceSequence("G3");

            AudioSetup part1 = SI2Voices.instance.G3Part1();
            AudioSetup sound1 = playBell();
            AudioSetup part2 = SI2Voices.instance.G3Part2();
            AudioSetup part3 = SI2Voices.instance.G3Part3();
            // Same layout as G1 with a fourth part, each part 0.2 s after the one before.
            myseq.Add(part1, 0.0f).Add(sound1, TIME_BETWEEN_SOUNDS).Add(part2, TIME_BETWEEN_SOUNDS).Add(part3, TIME_BETWEEN_SOUNDS);
            myseq.Play();
            return myseq.GetLength();
        }
        public override float E1()
        {
            
            DebugSystem.Log("E1");
            // The correct toy starts bouncing 2.6 s after this call.
            EnhacementBouncing ia = toyCorrect.GetComponent<EnhacementBouncing>();
            StartCoroutine(Common.functionWithDelay(ia.StartBouncing, 2.6f));
            return 0.0f;
        }
        public override float B1()
        {
            
            DebugSystem.Log("B1");

            // Hands the correct toy's type to initJai.
            m_jai.initJai(toyCorrect.type);
            return 0.0f;
        }
        public override float B2()
        {
            
            DebugSystem.Log("B2");
            // Only logs and returns 0.
            return 0.0f;
        }
        public override float CO1(int timesRight)
        {
            
            DebugSystem.Log("CO1");
            // The voice is chosen from timesRight; the animation and marker steps run in CO1_2
            // after a short wait.
            SI2Voices.instance.CO1(timesRight);
            StartCoroutine(CO1_2());
            return 0.0f;
        }

        IEnumerator CO1_2()
        {
            yield return new WaitForSeconds(0.5f);
            // currentElement still holds the index of the item just answered, so 4 means the fifth
            // and last item.
            if (currentElement >= 4)
            {
                animal.finalHappy();
            }
            else
            {
                animal.happy();
            }


            Destroy(toy0.GetComponent<Animator>());
            Destroy(toy1.GetComponent<Animator>());

            // This local shadows the field and picks whichever toy carries isCorrect.
            Toy toyCorrect = toy0.isCorrect ? toy0 : toy1;

            createStarts(toyCorrect.transform);

            // Incremented before init so the marker animation sees the new count. For example, the
            // fifth correct answer makes it 5, and SI2MarkerAnimation then shows the final marker.
            currentElement++;
            // With no parent, the localPosition that SI2MarkerAnimation animates is the world
            // position.
            toyCorrect.transform.parent = null;
            toyCorrect.transform.position = 
                new Vector3(toyCorrect.transform.position.x, toyCorrect.transform.position.y, -1.5f);
            SI2MarkerAnimation ia = toyCorrect.gameObject.AddComponent<SI2MarkerAnimation>();
            ia.type = (int) toyCorrect.type;
            // CO1_3 runs when the toy reaches its marker slot.
            ia.m_callback += CO1_3;
            ia.toy = toyCorrect;
            ia.init(instance.marker, currentElement, toysOrder);

            // toy is the dropped toy, which here is the correct one; ball, doll and teddy share
            // one sound.
            switch (toy.type)
            {
                case EToys.ball:
                    AudioEngine.Sound ("Game/bearDollOk").Play ();
                    break;
                case EToys.bike:
                    AudioEngine.Sound ("Game/bikeOk").Play ();
                    break;
                case EToys.doll:
                    AudioEngine.Sound ("Game/bearDollOk").Play ();
                    break;
                case EToys.teddy:
                    AudioEngine.Sound ("Game/bearDollOk").Play ();
                    break;
                case EToys.train:
                    AudioEngine.Sound ("Game/trainOk").Play ();
                    break;
            }
        }

        private void CO1_3()
        {
            // With items left, the reward is recorded and restart(true) sets up the next one.
            // After the fifth, RewardEarned gets false and the lesson ends.
            if ( currentElement < 5 ){
                marker.RewardEarned((int) toyCorrect.type);
                StartCoroutine(restart(true));
            }
            else
            {
                marker.RewardEarned((int) toyCorrect.type,false);
                StartCoroutine(finish());
            }

        }

        public override float FA1(int timesWrong)
        {
            
            DebugSystem.Log("FA1");

            float delay = 0.0f;
            // A wrong toy gets an incorrect voice; a right toy in the wrong place gets
            // encouragement.
            if (_wrongToy) {
                delay = SI2Voices.instance.incorrect ();
            }else{
                delay = SI2Voices.instance.cheerUp ();
            }


            StartCoroutine(restart(false));
            // The animal goes sad
            animal.sad();

            // The voice length plus the 0.2 s gap.
            return delay + TIME_BETWEEN_SOUNDS;
        }

        public override float CU1(int timesWrong)
        {
            
            DebugSystem.Log("CU1");

            // Always uses the cheer-up voice, whatever _wrongToy holds.
            float delay = SI2Voices.instance.cheerUp ();
            StartCoroutine (restart (false));
            // The animal goes sad
            animal.sad();

            return delay+TIME_BETWEEN_SOUNDS;
        }
    }

}
