/*
 * Runs a bedroom lesson in which one of two animals, one on the left and one on the right, asks
 * for a toy of a given kind, and the player puts that toy on the matching shelf. Start picks the
 * two animals and their genders, hides every toy and starts intro, which chooses the wanted
 * animal, the toy and its kind and then shows that toy pair. Update then drives toy scaling, toy
 * placement, shelf outlines, animator triggers and hint balloons every frame. Placing the wanted
 * kind on the wanted side hands the turn to the other animal, which wants the opposite kind from
 * the same pair. Placing that second toy earns a reward and then either starts a new round after 3
 * seconds or, once the toy pool is empty, finishes the toy part and starts the radio interaction.
 * The overrides G1 to G3, B1, CU1, CO1 and FA1 play the voice sequences, the hint and the
 * feedback, and return how long their audio takes.
 */
using Belsadex.Bravetor.Lessons.MH;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L8
{
    public class MH2Controller : GameController
    {

        /// <summary>
        /// Gap in seconds that G1 to G3 put between chained clips, and that CU1, CO1 and FA1 add to
        /// the lengths they return.
        /// </summary>
        private const float TIME_BETWEEN_SOUNDS = 0.25f;
        /// <summary>
        /// Index 0 is the left animal and index 1 the right one. genders and animators are filled
        /// in the same order, so the three lists stay parallel, and the code picks between them
        /// with isRight ? 1 : 0.
        /// </summary>
        public List<Character> animals = new List<Character>();
        public List<Gender> genders = new List<Gender>();
        public List<Animator> animators = new List<Animator>();
        /// <summary>
        /// Pool the two animals are drawn from. setRandomAnimal removes each pick, so the two
        /// animals are always different.
        /// </summary>
        private List<Character> animalsSelected = new List<Character>() { Character.Billy, Character.Cowy, Character.Elliot, Character.Lisa };
        /// <summary>
        /// Remaining BedroomToys values stored as ints; selectWantedToy removes one per round. The
        /// count also tells selectOpposite whether another round follows, and it chooses CO1's
        /// voice.
        /// </summary>
        private List<int> toysSelected = new List<int>() { 0, 1, 2 };
        /// <summary>
        /// Toys already placed on a shelf. adjustToy pulls each one towards its slot every frame,
        /// and nothing removes entries from this list.
        /// </summary>
        private List<ToyPosition> toysToAdjust = new List<ToyPosition>();

        public MarkerManager markerManager;

        public BedroomBlanketManager bedroomBlanketManager;
        public BedroomFutonManager bedroomFutonManager;
        public BedroomRadioManager bedroomRadioManager;
        public BedroomLampManager bedroomLampManager;
        public BedroomShelfManager bedroomShelfManager;
        public BedroomInteractionManager bedroomInteractionManager;

        /// <summary>
        /// Parent of both animal instances; instantiateAnimals sets their local positions relative
        /// to it.
        /// </summary>
        public Transform animalsParent;
        public Character wantedAnimal;
        public Gender wantedAnimalGender;
        /// <summary>
        /// True when the animal currently asking is the right one (index 1). selectOpposite flips
        /// it, so the second toy of a pair goes to the other side.
        /// </summary>
        public bool isRight = false;
        public BedroomToys wantedToy;
        /// <summary>
        /// Name of the kind of toy wanted now. It is compared with touched object names, balloon
        /// child names and pair child names, and it is used as a key into
        /// LessonObjectiveWords.words_L8.
        /// </summary>
        public string toyType;
        /// <summary>
        /// Toy pairs, looked up by BedroomToys name. selectOpposite and startSecondShelf find
        /// children by kind name, and scaleUp uses the first two children.
        /// </summary>
        public GameObject[] toys;
        public bool canSleep = false;
        /// <summary>
        /// Set by finishToyPart. Once it is true, handleAnimation no longer sends the StandBy
        /// triggers that depend on it.
        /// </summary>
        public bool finishedToyPart = false;

        public GameObject leftBalloon, rightBalloon, lampBalloon, radioBalloon;
        /// <summary>
        /// Balloon flags read every frame by adjustBalloons: true grows the balloon and false
        /// shrinks it towards zero.
        /// </summary>
        [HideInInspector]
        public bool leftBalloonAdjust = false;
        [HideInInspector]
        public bool rightBalloonAdjust = false;
        [HideInInspector]
        public bool lampBalloonAdjust = false;
        [HideInInspector]
        public bool radioBalloonAdjust = false;

        /// <summary>
        /// Toy last matched by the two-argument IsCorrectToy. preAdjustToy and the reward switch in
        /// selectOpposite act on it.
        /// </summary>
        private GameObject correctToy;
        /// <summary>
        /// Gate for IsCorrectShelf. IsCorrectToy sets it, and a shelf check does nothing unless the
        /// last checked toy matched toyType.
        /// </summary>
        private bool isToyCorrect = false;
        /// <summary>
        /// False while the first toy of a pair is wanted, and true once startSecondShelf has asked
        /// for the opposite kind. selectOpposite uses it to tell the two placements apart.
        /// </summary>
        private bool selectedOpposite = false;
        private bool adjustScale = false;
        /// <summary>
        /// Reference time shared by scaleUp and by the left-side moves in adjustToy. enablePairToys
        /// and CO1 reset it.
        /// </summary>
        private float startTime;

        /// <summary>
        /// Set when a wrong toy is checked, and cleared on mouse release in handleAnimation.
        /// </summary>
        private bool wrongCheck = false;

        #region Unity Methods

        void Start()
        {
            Register(6);

            // setGender walks the animals list, so the animals must be chosen before it runs.
            setRandomAnimal();
            setGender();

            // Every toy starts hidden; enablePairToys later shows only the wanted pair.
            for (int i = 0; i < toys.Length; i++)
                toys[i].SetActive(false);

            StartCoroutine(intro());
            UtilSound.PlaySoundIDLoop("Game/BEM1", "Background", ".wav", .8f);
        }

        /// <summary>
        /// Toy object whose two children form the pair currently in play. It is null between
        /// rounds, which lets enablePairToys pick a new pair.
        /// </summary>
        private GameObject pairSelected = null;

        /// <summary>
        /// setOutline runs before handleAnimation, and both react to the same mouse release within
        /// one frame.
        /// </summary>
        void Update()
        {
            scaleUp();
            adjustToy();
            setOutline();
            handleAnimation();
            adjustBalloons();
        }

        #endregion

        #region Handling

        /// <summary>
        /// Picks the round's animal, toy and kind without sending an objective. It waits 1 second
        /// plus the intro voice, then starts the objective for toyType and enables the
        /// BedroomInteractionManager on this object.
        /// </summary>
        private IEnumerator intro()
        {
            _gameManager.SendMessage("StartLesson");

            selectWantedAnimal();
            selectWantedToy();
            selectToyType(false);
            enablePairToys();

            yield return new WaitForSeconds(1);

            // The wait uses the length that PlayVoiceLength returns, so the objective starts after
            // the voice.
            yield return new WaitForSeconds(UtilSound.PlayVoiceLength("Other/113", 100, ".wav"));
            _gameManager.SendMessage("StartObjective", LessonObjectiveWords.words_L8[toyType]);

            GetComponent<BedroomInteractionManager>().enabled = true;
        }

        public void backButton()
        {
            BackPressed();
        }

        public override void ExitGame()
        {
            _gameManager.Exit();
            UtilSound.PlaySound("General/IN", ".aif");
            AppController.GetInstance().ExitGame(true);
        }

        #endregion

        #region Voices

        /// <summary>
        /// Each animal has two clips, chosen when rand is 0 or 1. Any other Character plays nothing
        /// and returns 0, which shrinks G1's timeline to the gaps alone.
        /// </summary>
        public float wantToyVoiceG1Part1()
        {
            int rand = Random.Range(0, 2);

            switch (wantedAnimal)
            {
                case Character.Billy:
                    return UtilSound.PlayVoiceLength(rand == 0 ? "G1/3" : "G1/8", 111, ".wav");
                case Character.Cowy:
                    return UtilSound.PlayVoiceLength(rand == 0 ? "G1/1" : "G1/6", 111, ".wav");
                case Character.Elliot:
                    return UtilSound.PlayVoiceLength(rand == 0 ? "G1/4" : "G1/9", 111, ".wav");
                case Character.Lisa:
                    return UtilSound.PlayVoiceLength(rand == 0 ? "G1/2" : "G1/7", 111, ".wav");
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same mapping as G1, but with a single .mp3 clip per animal and no random choice.
        /// </summary>
        public float wantToyVoiceG2Part1()
        {
            switch (wantedAnimal)
            {
                case Character.Billy:
                    return UtilSound.PlayVoiceLength("G2/13", 111, ".mp3");
                case Character.Cowy:
                    return UtilSound.PlayVoiceLength("G2/11", 111, ".mp3");
                case Character.Elliot:
                    return UtilSound.PlayVoiceLength("G2/14", 111, ".mp3");
                case Character.Lisa:
                    return UtilSound.PlayVoiceLength("G2/12", 111, ".mp3");
                default:
                    return 0;
            }
        }

        public float wantToyVoiceG3Part1()
        {
            switch (wantedAnimal)
            {
                case Character.Billy:
                    // Billy
                    return UtilSound.PlayVoiceLength("G3/74", 111, ".mp3");
                case Character.Cowy:
                    // Cowy
                    return UtilSound.PlayVoiceLength("G3/72", 111, ".mp3");
                case Character.Elliot:
                    // Elliot
                    return UtilSound.PlayVoiceLength("G3/75", 111, ".mp3");
                case Character.Lisa:
                    // Lisa
                    return UtilSound.PlayVoiceLength("G3/73", 111, ".mp3");
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Plays the clip whose length wantToyVoiceG3Part1_2Length reports. G3 schedules this
        /// method and uses the other one for its timing.
        /// </summary>
        public void wantToyVoiceG3Part1_2()
        {
            UtilSound.PlayVoice("G3/89", 111, ".mp3");
        }

        public float wantToyVoiceG3Part1_2Length()
        {
            return UtilSound.getAudioLength("G3/89", ".mp3");
        }

        /// <summary>
        /// Plays the clip for the current toyType and drops the returned length, because G1 to G3
        /// call it through a delay. wantToyVoicePart2Length supplies the length instead. An unknown
        /// toyType plays nothing.
        /// </summary>
        public void wantToyVoicePart2()
        {
            switch (toyType)
            {
                case "Small":
                    // Small
                    UtilSound.PlayVoiceLength("Topics/114", 111, ".wav");
                    break;
                case "Big":
                    //Big
                    UtilSound.PlayVoiceLength("Topics/115", 111, ".wav");
                    break;
                case "Dirty":
                    // Dirty
                    UtilSound.PlayVoiceLength("Topics/116", 111, ".wav");
                    break;
                case "Clean":
                    // Clean
                    UtilSound.PlayVoiceLength("Topics/117", 111, ".wav");
                    break;
                case "Empty":
                    //Empty
                    UtilSound.PlayVoiceLength("Topics/118", 111, ".wav");
                    break;
                case "Full":
                    // Full
                    UtilSound.PlayVoiceLength("Topics/119", 111, ".wav");
                    break;
            }
        }

        /// <summary>
        /// Must list the same clips as wantToyVoicePart2 so that G3's timing matches what plays. It
        /// returns 0 for an unknown toyType.
        /// </summary>
        public float wantToyVoicePart2Length()
        {
            switch (toyType)
            {
                case "Small":
                    // Small
                    return UtilSound.getAudioLength("Topics/114", ".wav");
                case "Big":
                    //Big
                    return UtilSound.getAudioLength("Topics/115", ".wav");
                case "Dirty":
                    // Dirty
                    return UtilSound.getAudioLength("Topics/116", ".wav");
                case "Clean":
                    // Clean
                    return UtilSound.getAudioLength("Topics/117", ".wav");
                case "Empty":
                    //Empty
                    return UtilSound.getAudioLength("Topics/118", ".wav");
                case "Full":
                    // Full
                    return UtilSound.getAudioLength("Topics/119", ".wav");
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Picks one of three closing lines. Case 2 builds the clip name from the gender on the
        /// wanted side: "G3/71" for Female and "G3/70" otherwise.
        /// </summary>
        public void wantToyVoiceG3Part3()
        {
            int v = Random.Range(0, 3);
            switch (v)
            {
                case 0:
                    UtilSound.PlayVoiceLength("G3/17", 111, ".wav");
                    break;
                case 1:
                    UtilSound.PlayVoiceLength("G3/19", 111, ".wav");
                    break;
                case 2:
                    UtilSound.PlayVoiceLength("G3/7" + (genders[isRight ? 1 : 0] == Gender.Female ? "1" : "0"), 111, ".wav");
                    break;
            }

        }

        /// <summary>
        /// Random.Range(0, 3) gives 0, 1 or 2. Cases 1 and 2 choose a clip by the gender on the
        /// wanted side; for example, Female gives FA1/2 in case 1 and FA1/5 in case 2. The method
        /// returns the played clip's length.
        /// </summary>
        public float wrongVoice()
        {
            int wrongVoice = Random.Range(0, 3);
            switch (wrongVoice)
            {
                case 0:
                    return UtilSound.PlayVoiceID("FA1/1", 113, "Wrong", ".wav").length;
                case 1:
                    return UtilSound.PlayVoiceID("FA1/" + (genders[isRight ? 1 : 0] == Gender.Female ? "2" : "3"), 113, "Wrong", ".wav").length;
                case 2:
                    return UtilSound.PlayVoiceID("FA1/" + (genders[isRight ? 1 : 0] == Gender.Female ? "5" : "4"), 113, "Wrong", ".wav").length;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Random.Range(1, 3) yields 1 or 2, so only CU1/1 or CU1/2 is played.
        /// </summary>
        private float cheerUpVoice()
        {
            int wrongVoice = Random.Range(1, 3);
            return UtilSound.PlayVoiceLength("CU1/" + wrongVoice, 113, ".wav");
        }

        #endregion

        #region Instantiate

        /// <summary>
        /// Random.Range(0, 3) returns 0 to 2, so the first pick comes from the first three entries
        /// of the four-entry pool. After that entry is removed, three remain and the second pick
        /// can take any of them. The first animal goes on the left and the second on the right, and
        /// instantiateAnimals adds each animator in that order.
        /// </summary>
        private void setRandomAnimal()
        {
            int rand = Random.Range(0, 3);
            Character randomAnimal = animalsSelected[rand];
            animalsSelected.RemoveAt(rand);
            animals.Add(randomAnimal);
            instantiateAnimals(animals[0], false);

            rand = Random.Range(0, 3);
            randomAnimal = animalsSelected[rand];
            animalsSelected.RemoveAt(rand);
            animals.Add(randomAnimal);
            instantiateAnimals(animals[1], true);
        }

        /// <summary>
        /// Adds one gender per animal in the same order as animals, so genders[i] matches
        /// animals[i] only while every animal is one of these four cases.
        /// </summary>
        private void setGender()
        {
            for (int i = 0; i < animals.Count; i++)
            {
                switch (animals[i])
                {
                    case Character.Billy:
                        genders.Add(Gender.Male);
                        break;
                    case Character.Cowy:
                        genders.Add(Gender.Female);
                        break;
                    case Character.Elliot:
                        genders.Add(Gender.Male);
                        break;
                    case Character.Lisa:
                        genders.Add(Gender.Female);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Selects which of the two animals wants the toy and on which side it is
        /// </summary>
        private void selectWantedAnimal()
        {
            // 0 means the left animal and 1 the right one; genders must already be filled.
            int indexAnimal = Random.Range(0, 2);
            wantedAnimal = animals[indexAnimal];
            wantedAnimalGender = genders[indexAnimal];
            if (indexAnimal == 0)
                isRight = false;
            else
                isRight = true;
        }

        /// <summary>
        /// Draws from the remaining toys and removes the pick, so each pooled BedroomToys value is
        /// used once across the rounds. Precondition: toysSelected is not empty. selectOther is
        /// only started while it still has entries.
        /// </summary>
        private void selectWantedToy()
        {
            int indexToy = Random.Range(0, toysSelected.Count);
            int toyInt = toysSelected[indexToy];
            wantedToy = (BedroomToys)toyInt;
            toysSelected.RemoveAt(indexToy);
        }

        #endregion

        #region Animation

        /// <summary>
        /// Sends an animal in a Waiting state back to StandBy while no object is held, until the
        /// toy part finishes. On mouse release, &amp;&amp; binds tighter than ||. So StandBy is
        /// triggered when the state is Waiting, or when it is none of Nono, StandBy and Dancing
        /// while the toy part is unfinished. A Waiting animal is therefore reset even after the toy
        /// part has finished.
        /// </summary>
        private void handleAnimation()
        {
            if (animators[0].GetCurrentAnimatorStateInfo(0).IsTag("Waiting"))
            {
                if (!animators[0].GetCurrentAnimatorStateInfo(0).IsTag("StandBy"))
                {
                    if (bedroomInteractionManager.objectTouched == null)
                    {
                        if (!finishedToyPart)
                            animators[0].SetTrigger("StandBy");
                    }
                }
            }
            if (animators[1].GetCurrentAnimatorStateInfo(0).IsTag("Waiting"))
            {
                if (!animators[1].GetCurrentAnimatorStateInfo(0).IsTag("StandBy"))
                {
                    if (bedroomInteractionManager.objectTouched == null)
                    {
                        if (!finishedToyPart)
                            animators[1].SetTrigger("StandBy");
                    }
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                // Releasing the mouse ends any wrong-toy check started in IsCorrectToy.
                wrongCheck = false;
                if (animators[0].GetCurrentAnimatorStateInfo(0).IsTag("Waiting") ||
                    !animators[0].GetCurrentAnimatorStateInfo(0).IsTag("Nono") &&
                !animators[0].GetCurrentAnimatorStateInfo(0).IsTag("StandBy") &&
                !animators[0].GetCurrentAnimatorStateInfo(0).IsTag("Dancing") &&
                !finishedToyPart)
                {
                    animators[0].SetTrigger("StandBy");
                }

                if (animators[1].GetCurrentAnimatorStateInfo(0).IsTag("Waiting") ||
                    !animators[1].GetCurrentAnimatorStateInfo(0).IsTag("Nono") &&
                !animators[1].GetCurrentAnimatorStateInfo(0).IsTag("StandBy") &&
                !animators[1].GetCurrentAnimatorStateInfo(0).IsTag("Dancing") &&
                !finishedToyPart)
                {
                    animators[1].SetTrigger("StandBy");
                }
            }
        }

        /// <summary>
        /// Instantiates the given animal on the given side and enables its animation to start dancing
        /// </summary>
        /// <param name="animalToInstantiate"></param>
        /// <param name="right"></param>
        /// <returns>GameObject of animal instantiating</returns>
        private GameObject instantiateAnimals(Character animalToInstantiate, bool right)
        {
            // The prefab path is built from the Character name, so each Character needs a bundled
            // prefab named after it.
            GameObject animalInstantiate = Instantiate(ResourcesMgr.instance.LoadFromBundle<GameObject>("Assets/Graphics/Prefabs/Characters/Bedroom/" + animalToInstantiate.ToString() + ".prefab", Belsadex.Bravetor.Model.Bundle.Type.other));
            animalInstantiate.name = animalToInstantiate.ToString();
            animalInstantiate.SetActive(true);
            animalInstantiate.transform.parent = animalsParent;
            // Animators are added in call order, which setRandomAnimal keeps as left then right,
            // so animators[0] is the left animal.
            animators.Add(animalInstantiate.GetComponent<Animator>());
            animalInstantiate.GetComponent<Animator>().SetTrigger("Dancing");

            // Local positions per animal and side. Each animal keeps the same y on either side and
            // only x changes; for example, Billy goes from -17.31 to -3.8.
            if (!right)
            {
                switch (animalToInstantiate)
                {
                    case Character.Elliot:
                        animalInstantiate.transform.localPosition = new Vector2(-11.63f, -1.7f);
                        break;
                    case Character.Billy:
                        animalInstantiate.transform.localPosition = new Vector2(-17.31f, 5.8f);
                        break;
                    case Character.Cowy:
                        animalInstantiate.transform.localPosition = new Vector2(-16.2f, 1.78f);
                        break;
                    case Character.Lisa:
                        animalInstantiate.transform.localPosition = new Vector2(-17.01f, 4.46f);
                        break;
                }
            }
            else
            {
                switch (animalToInstantiate)
                {
                    case Character.Elliot:
                        animalInstantiate.transform.localPosition = new Vector2(1.7f, -1.7f);
                        break;
                    case Character.Billy:
                        animalInstantiate.transform.localPosition = new Vector2(-3.8f, 5.8f);
                        break;
                    case Character.Cowy:
                        animalInstantiate.transform.localPosition = new Vector2(-2.71f, 1.78f);
                        break;
                    case Character.Lisa:
                        animalInstantiate.transform.localPosition = new Vector2(-3.82f, 4.46f);
                        break;
                }
            }

            return animalInstantiate;
        }

        #endregion

        #region Toys

        /// <summary>
        /// Picks one of the two members of the wanted toy's enum and stores its name. That name
        /// must match a child name of the pair and a key in LessonObjectiveWords.words_L8. intro
        /// passes false because it sends the objective itself after its voice.
        /// </summary>
        private void selectToyType(bool sendMessage = true)
        {
            switch (wantedToy)
            {
                case BedroomToys.Car:
                    toyType = ((CarScale)Random.Range(0, 2)).ToString();
                    break;
                case BedroomToys.Bubbler:
                    toyType = ((BubblerState)Random.Range(0, 2)).ToString();
                    break;
                case BedroomToys.Pony:
                    toyType = ((PonyState)Random.Range(0, 2)).ToString();
                    break;
            }

            if (sendMessage)
                _gameManager.SendMessage("StartObjective", LessonObjectiveWords.words_L8[toyType]);
        }

        /// <summary>
        /// Enables the pair toys on shelfs.
        /// </summary>
        private void enablePairToys()
        {
            // Only one pair is active at a time. Once pairSelected is set, later calls do nothing
            // until selectOther clears it.
            if (pairSelected != null)
                return;

            for (int i = 0; i < toys.Length; i++)
            {
                // Matches by BedroomToys name. If several toys share the name, the last one wins;
                // if none does, pairSelected stays null and scaleUp does nothing.
                if (toys[i].name == wantedToy.ToString())
                {
                    toys[i].SetActive(true);
                    pairSelected = toys[i];
                    // Restarts the shared clock so that scaleUp grows the pair from its current
                    // scale.
                    startTime = Time.timeSinceLevelLoad;
                }
            }
        }
        #endregion

        #region Scaling

        /// <summary>
        /// Scale toys back to normal size
        /// </summary>
        private void scaleUp()
        {
            if (pairSelected == null)
                return;

            // Vector3.Lerp clamps t to 0 to 1, and t is the seconds since startTime, so both
            // children reach scale 1 one second after startTime. For example, at 0.5 s each frame
            // moves them halfway from their current scale towards 1.
            pairSelected.transform.GetChild(0).localScale = Vector3.Lerp(pairSelected.transform.GetChild(0).localScale, new Vector3(1f, 1f, 1f), Time.timeSinceLevelLoad - startTime);
            pairSelected.transform.GetChild(1).localScale = Vector3.Lerp(pairSelected.transform.GetChild(1).localScale, new Vector3(1f, 1f, 1f), Time.timeSinceLevelLoad - startTime);
        }

        #endregion

        #region Outlines

        /// <summary>
        /// Sets the correct shelf outline when a toy is clicked 
        /// </summary>
        private void setOutline()
        {
            if (bedroomInteractionManager.objectTouched == null)
                return;

            // While a toy of the wanted kind is held, the shelf on the wanted animal's side is
            // outlined (index 0 for left, 1 for right).
            if (bedroomInteractionManager.objectTouched.name == toyType)
            {
                if (!isRight)
                    bedroomShelfManager.shelfOutline[0].SetActive(true);
                else
                    bedroomShelfManager.shelfOutline[1].SetActive(true);
            }

            // Releasing the mouse hides both outlines, whatever was held.
            if (Input.GetMouseButtonUp(0))
            {
                bedroomShelfManager.shelfOutline[0].SetActive(false);
                bedroomShelfManager.shelfOutline[1].SetActive(false);
            }
        }

        #endregion

        #region Toys instracts

        /// <summary>
        /// Sees if the toy you have ontouched is the correct one and sets the wanted animal waiting
        /// </summary>
        /// <param name="toyToCheck"></param>
        public void IsCorrectToy(GameObject toyToCheck)
        {
            // Touching a toy turns the radio off and stops the sounds on the All and All2 IDs
            // before the check.
            bedroomRadioManager.on = false;
            UtilSound.StopSoundID("All");
            UtilSound.StopSoundID("All2");
            // A match puts only the wanted animal, chosen by isRight, into Waiting, and skips the
            // trigger if it is already in that state.
            if (toyToCheck.name == toyType)
            {
                isToyCorrect = true;
                if (!animators[0].GetCurrentAnimatorStateInfo(0).IsTag("Waiting"))
                {
                    if (!isRight)
                        animators[0].SetTrigger("Waiting");
                }

                if (!animators[1].GetCurrentAnimatorStateInfo(0).IsTag("Waiting"))
                {
                    if (isRight)
                        animators[1].SetTrigger("Waiting");
                }
            }
            else
            {
                if (!wrongCheck)
                {
                    wrongCheck = true;
                }
                isToyCorrect = false;
            }
        }

        /// <summary>
        /// Sees if the toy you have ontouched is the correct one and if the shelf is the correct as well
        /// </summary>
        /// <param name="toyToCheck"></param>
        /// <param name="right"></param>
        public void IsCorrectToy(GameObject toyToCheck, bool right)
        {
            // Unlike Incorrect, a wrong toy here sends Incorrect without checking whether an
            // objective is in progress.
            if (toyToCheck.name == toyType)
            {
                isToyCorrect = true;
                // Kept for CO1 and for the reward choice in selectOpposite.
                correctToy = toyToCheck;
                IsCorrectShelf(right);
            }
            else
            {
                _gameManager.SendMessage("Incorrect");
                isToyCorrect = false;
            }
        }

        /// <summary>
        /// If the toy is correct will check if the shelf is the correct as well.
        /// </summary>
        /// <param name="right"></param>
        public void IsCorrectShelf(bool right)
        {
            // The placement is correct only when the shelf side equals isRight: the left shelf for
            // the left animal, the right shelf for the right one.
            if (!isToyCorrect)
                return;

            if (!isRight)
            {
                if (!right)
                    selectOpposite();
                else
                    Incorrect();
            }
            else
            {
                if (right)
                    selectOpposite();
                else
                    Incorrect();
            }
        }

        /// <summary>
        /// Sends Incorrect message while an objective is in progress
        /// </summary>
        public void Incorrect()
        {
            // Incorrect is reported only while an objective is running, so shelf mistakes between
            // objectives send nothing.
            if (_gameManager.IsObjectiveInProgress())
                _gameManager.SendMessage("Incorrect");
        }

        /// <summary>
        /// Makes the Rigidbody kinematic, disables the collider and sorts the toy allowing it to be inside the shelf
        /// </summary>
        private void preAdjustToy()
        {
            // Makes the toy kinematic so forces no longer move it and turns its collider off. It
            // then resets its rotation, retags it and sets sorting order 2.
            correctToy.GetComponent<Rigidbody2D>().isKinematic = true;
            correctToy.GetComponent<Collider2D>().enabled = false;
            correctToy.transform.eulerAngles = Vector3.zero;
            correctToy.tag = "BedroomToyShelf";
            correctToy.GetComponent<Renderer>().sortingOrder = 2;
        }

        /// <summary>
        /// Adjusts the positions of the toys to be inside the right shelf
        /// </summary>
        private void adjustToy()
        {
            // Each placed toy eases to a fixed slot chosen by its kind and side. Left-side moves
            // use (time since startTime) × 5, which Lerp clamps, so they land 0.2 s after
            // startTime. Right-side moves use deltaTime × 10, which closes that share of the
            // remaining gap each frame. A kind not listed here stays where it is.
            for (int i = 0; i < toysToAdjust.Count; i++)
            {
                switch (toysToAdjust[i].toyType)
                {
                    case "Full":
                        if (!toysToAdjust[i].right)
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(-7.6f, 6.23f, 0), (Time.timeSinceLevelLoad - startTime) * 5);
                        else
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(7.44f, 6.34f, 0), Time.deltaTime * 10);
                        break;
                    case "Empty":
                        if (!toysToAdjust[i].right)
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(-7.65f, 6.26f, 0), (Time.timeSinceLevelLoad - startTime) * 5);
                        else
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(7.44f, 6.34f, 0), Time.deltaTime * 10);
                        break;
                    case "Big":
                        if (!toysToAdjust[i].right)
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(-6.41f, 5.91f, 0), (Time.timeSinceLevelLoad - startTime) * 5);
                        else
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(4.76f, 5.91f, 0), Time.deltaTime * 10);
                        break;
                    case "Small":
                        if (!toysToAdjust[i].right)
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(-6.41f, 5.7f, 0), (Time.timeSinceLevelLoad - startTime) * 5);
                        else
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(4.76f, 5.7f, 0), Time.deltaTime * 10);
                        break;
                    case "Dirty":
                        if (!toysToAdjust[i].right)
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(-4.79f, 6.38f, 0), (Time.timeSinceLevelLoad - startTime) * 5);
                        else
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(6.11f, 6.38f, 0), Time.deltaTime * 10);
                        break;
                    case "Clean":
                        if (!toysToAdjust[i].right)
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(-4.79f, 6.36f, 0), (Time.timeSinceLevelLoad - startTime) * 5);
                        else
                            toysToAdjust[i].toy.transform.position = Vector3.Lerp(toysToAdjust[i].toy.transform.position, new Vector3(6.11f, 6.36f, 0), Time.deltaTime * 10);
                        break;
                }
            }
        }

        /// <summary>
        /// Reports Correct, ends the objective, hides the side balloons and hands the turn to the
        /// other animal. On the first toy of a pair it flips toyType, locks the opposite toy and
        /// starts the second objective after 3.5 s. On the second toy it grants the pair's reward,
        /// then starts a new round or finishes the toy part.
        /// </summary>
        private void selectOpposite()
        {
            _gameManager.SendMessage("Correct");
            _gameManager.SendMessage("FinishObjective");

            leftBalloonAdjust = false;
            rightBalloonAdjust = false;

            // Switches wantedAnimal and isRight to the other side, so the next toy must go to the
            // other shelf.
            if (isRight)
            {
                wantedAnimal = animals[0];
                isRight = false;
            }
            else
            {
                wantedAnimal = animals[1];
                isRight = true;
            }

            // Marker index by pair: Big/Small is 0, Full/Empty is 1 and Clean/Dirty is 2.
            if (selectedOpposite && toysSelected.Count > 0)
            {
                switch (correctToy.name)
                {
                    case "Big":
                    case "Small":
                        markerManager.RewardEarned(0, true);
                        break;
                    case "Full":
                    case "Empty":
                        markerManager.RewardEarned(1, true);
                        break;
                    case "Clean":
                    case "Dirty":
                        markerManager.RewardEarned(2, true);
                        break;
                }
                StartCoroutine(selectOther());
            }
            else if (selectedOpposite && toysSelected.Count == 0)
            {

                // The pool is empty, so this was the last pair.
                switch (correctToy.name)
                {
                    case "Big":
                    case "Small":
                        markerManager.RewardEarned(0, true);
                        break;
                    case "Full":
                    case "Empty":
                        markerManager.RewardEarned(1, true);
                        break;
                    case "Clean":
                    case "Dirty":
                        markerManager.RewardEarned(2, true);
                        break;
                }
                StartCoroutine(finishToyPart());
            }
            else
            {
                // First toy of the pair: switch to the opposite kind; for example, Big becomes
                // Small.
                switch (toyType)
                {
                    case "Empty":
                        toyType = "Full";
                        break;
                    case "Full":
                        toyType = "Empty";
                        break;
                    case "Big":
                        toyType = "Small";
                        break;
                    case "Small":
                        toyType = "Big";
                        break;
                    case "Dirty":
                        toyType = "Clean";
                        break;
                    case "Clean":
                        toyType = "Dirty";
                        break;
                }

                // The opposite toy is the pair child named after the new toyType. It is frozen and
                // its collider stays off until startSecondShelf re-enables it 3.5 s later.
                GameObject opositeToy = pairSelected.transform.FindChild(toyType.ToString()).gameObject;
                opositeToy.GetComponent<Rigidbody2D>().isKinematic = true;
                opositeToy.GetComponent<PolygonCollider2D>().enabled = false;

                StartCoroutine(Common.functionWithDelay(startSecondShelf, 3.5f));
            }
        }

        /// <summary>
        /// Enables the opposite toy's collider, starts its objective and marks the second half of
        /// the pair, so the next correct placement takes the reward branch.
        /// </summary>
        private void startSecondShelf()
        {
            pairSelected.transform.FindChild(toyType.ToString()).gameObject.GetComponent<PolygonCollider2D>().enabled = true;
            _gameManager.SendMessage("StartObjective", LessonObjectiveWords.words_L8[toyType]);

            if (!selectedOpposite)
                selectedOpposite = true;

        }

        /// <summary>
        /// Waits 3 seconds, clears the pair so enablePairToys can pick a new one, then sets up the
        /// next round.
        /// </summary>
        private IEnumerator selectOther()
        {
            yield return new WaitForSeconds(3);

            pairSelected = null;
            selectedOpposite = false;

            selectWantedAnimal();
            selectWantedToy();
            // Unlike intro, this one lets selectToyType send StartObjective with the word lookup.
            selectToyType();
            enablePairToys();
        }

        #endregion

        #region Balloons

        /// <summary>
        /// Eases balloon scales every frame with the factor deltaTime × 3. The left balloon grows
        /// towards (-1, 1, 1), mirrored on x, and the right one towards one. Setting one side's
        /// flag clears the other, and the left is checked first, so if both are set only the left
        /// grows. Any balloon whose flag is false shrinks towards zero.
        /// </summary>
        private void adjustBalloons()
        {
            if (leftBalloonAdjust)
            {
                rightBalloonAdjust = false;
                leftBalloon.transform.localScale = Vector3.Lerp(leftBalloon.transform.localScale, new Vector3(-1f, 1, 1), Time.deltaTime * 3);
            }
            if (rightBalloonAdjust)
            {
                leftBalloonAdjust = false;
                rightBalloon.transform.localScale = Vector3.Lerp(rightBalloon.transform.localScale, Vector3.one, Time.deltaTime * 3);
            }
            if (!leftBalloonAdjust)
                leftBalloon.transform.localScale = Vector3.Lerp(leftBalloon.transform.localScale, Vector3.zero, Time.deltaTime * 3);
            if (!rightBalloonAdjust)
                rightBalloon.transform.localScale = Vector3.Lerp(rightBalloon.transform.localScale, Vector3.zero, Time.deltaTime * 3);

            if (lampBalloonAdjust)
                lampBalloon.transform.localScale = Vector3.Lerp(lampBalloon.transform.localScale, Vector3.one, Time.deltaTime * 3);
            if (radioBalloonAdjust)
                radioBalloon.transform.localScale = Vector3.Lerp(radioBalloon.transform.localScale, Vector3.one, Time.deltaTime * 3);

            if (!lampBalloonAdjust)
                lampBalloon.transform.localScale = Vector3.Lerp(lampBalloon.transform.localScale, Vector3.zero, Time.deltaTime * 3);
            if (!radioBalloonAdjust)
                radioBalloon.transform.localScale = Vector3.Lerp(radioBalloon.transform.localScale, Vector3.zero, Time.deltaTime * 3);
        }

        #endregion

        #region Toys canvas

        /// <summary>
        /// When the toys are finished it finishes the lesson, starts the radio interaction and hides the balloons
        /// </summary>
        private IEnumerator finishToyPart()
        {
            yield return new WaitForSeconds(2);
            if (_gameManager != null)
                _gameManager.SendMessage("FinishLesson");


            // From here on, handleAnimation no longer sends the StandBy triggers that depend on
            // finishedToyPart.
            finishedToyPart = true;
            bedroomRadioManager.RadioInteraction();

            leftBalloon.SetActive(false);
            rightBalloon.SetActive(false);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Plays the bell sound when game ask to pick a toy
        /// </summary>
        public void playBell()
        {
            UtilSound.PlayGlobalSound("Ting", 111, 1);
        }



        /// <summary>
        /// Main game instructions. Repeats instruction for the player to choose a toy and the animal asks for a toy.
        /// </summary>
        /// <returns></returns>
        public override float G1()
        {
            // Builds a timeline: the bell starts after the animal's voice plus 0.25 s, and the
            // kind voice starts after the bell plus 0.25 s. With a 2 s voice and a 0.5 s bell, the
            // bell starts at 2.25 s and the kind voice at 3.0 s. The method returns 3.0, so the
            // kind voice's own length is not included.
            float audioLength = wantToyVoiceG1Part1() + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(playBell, audioLength));

            audioLength += UtilSound.getSoundLength("Ting") + TIME_BETWEEN_SOUNDS; ;
            StartCoroutine(Common.functionWithDelay(wantToyVoicePart2, audioLength));


            return audioLength;
        }

        public override float G2()
        {
            // Same timeline as G1, using the single G2 clip.
            float audioLength = wantToyVoiceG2Part1() + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(playBell, audioLength));

            audioLength += UtilSound.getSoundLength("Ting") + TIME_BETWEEN_SOUNDS; ;
            StartCoroutine(Common.functionWithDelay(wantToyVoicePart2, audioLength));
            return audioLength;
        }

        public override float G3()
        {
            // Plays part 1, then G3/89 with no gap, then the bell. The kind voice follows the bell
            // plus 0.25 s, and a closing line follows the kind voice plus 0.25 s. With 2 s, 1 s, a
            // 0.5 s bell and a 1.5 s kind voice: G3/89 starts at 2 s, the bell at 3 s, the kind
            // voice at 3.75 s and the closing line at 5.5 s; 3.75 is returned.
            float audioLength = wantToyVoiceG3Part1();
            StartCoroutine(Common.functionWithDelay(wantToyVoiceG3Part1_2, audioLength));

            audioLength += wantToyVoiceG3Part1_2Length();
            StartCoroutine(Common.functionWithDelay(playBell, audioLength));

            audioLength += UtilSound.getSoundLength("Ting") + TIME_BETWEEN_SOUNDS; ;
            StartCoroutine(Common.functionWithDelay(wantToyVoicePart2, audioLength));

            float time = audioLength + wantToyVoicePart2Length() + TIME_BETWEEN_SOUNDS;
            StartCoroutine(Common.functionWithDelay(wantToyVoiceG3Part3, time));

            return audioLength;
        }

        /// <summary>
        /// Plays nothing and takes no time.
        /// </summary>
        public override float E1()
        {
            return 0;
        }

        /// <summary>
        /// When an hint is played it will show the balloons of the correct toy
        /// </summary>
        /// <returns></returns>
        public override float B1()
        {
            // Shows the balloon on the wanted side with only the child named toyType visible.
            // removeBalloon clears the flag after 3 seconds, so adjustBalloons shrinks the balloon
            // again.
            if (!isRight)
            {
                leftBalloonAdjust = true;
                for (int i = 0; i < leftBalloon.transform.childCount; i++)
                    leftBalloon.transform.GetChild(i).gameObject.SetActive(false);

                for (int i = 0; i < leftBalloon.transform.childCount; i++)
                {
                    if (leftBalloon.transform.GetChild(i).name == toyType)
                        leftBalloon.transform.GetChild(i).gameObject.SetActive(true);
                }
            }
            else
            {
                rightBalloonAdjust = true;
                for (int i = 0; i < rightBalloon.transform.childCount; i++)
                    rightBalloon.transform.GetChild(i).gameObject.SetActive(false);

                for (int i = 0; i < rightBalloon.transform.childCount; i++)
                {
                    if (rightBalloon.transform.GetChild(i).name == toyType)
                        rightBalloon.transform.GetChild(i).gameObject.SetActive(true);
                }
            }

            StartCoroutine(removeBalloon());


            return 0;
        }

        /// <summary>
        /// Sleeping hint...Not used
        /// </summary>
        /// <returns></returns>
        public override float B2()
        {
            return 0;
        }

        public override float CU1(int timesWrong)
        {
            // Plays Nono on the wanted animal unless it is already in a Nono state, then a
            // cheer-up voice.
            if (!animators[isRight ? 1 : 0].GetCurrentAnimatorStateInfo(0).IsTag("Nono"))
                animators[isRight ? 1 : 0].SetTrigger("Nono");

            return cheerUpVoice() + TIME_BETWEEN_SOUNDS;
        }

        /// <summary>
        /// When the toy is put inside the correct shelf it moves the toy there and plays the correct voice
        /// </summary>
        /// <returns></returns>
        public override float CO1(int timesRight)
        {
            // Locks correctToy and queues it for adjustToy with the current toyType and side. It
            // then restarts startTime so the left-side move runs from now.
            preAdjustToy();
            toysToAdjust.Add(new ToyPosition(correctToy, toyType, isRight));
            startTime = Time.timeSinceLevelLoad;

            UtilSound.PlaySound("Game/06BE", ".wav");

            float audioLength = 0f;
            // toysSelected has already lost this round's toy, so the count is 2 during the first
            // round, 1 during the second and 0 during the last. Any other count leaves the length
            // at 0.
            switch (toysSelected.Count)
            {
                case 2:
                    audioLength = UtilSound.PlayVoice("CO1/22", 113, ".wav").length;
                    break;
                case 1:
                    audioLength = UtilSound.PlayVoice("CO1/21", 113, ".wav").length;
                    break;
                case 0:
                    audioLength = UtilSound.PlayVoice("CO1/4", 113, ".wav").length;
                    break;
            }

            return audioLength + TIME_BETWEEN_SOUNDS;
        }

        public override float FA1(int timesWrong)
        {
            // Same Nono handling as CU1, followed by a wrong-answer voice.
            if (!animators[isRight ? 1 : 0].GetCurrentAnimatorStateInfo(0).IsTag("Nono"))
                animators[isRight ? 1 : 0].SetTrigger("Nono");

            return wrongVoice() + TIME_BETWEEN_SOUNDS;
        }

        private IEnumerator removeBalloon()
        {
            yield return new WaitForSeconds(3);
            leftBalloonAdjust = false;
            rightBalloonAdjust = false;
        }

        #endregion

        #region Subclass
        /// <summary>
        /// Record of a placed toy: the object, the kind that picks its slot, and the side, all read
        /// by adjustToy.
        /// </summary>
        [System.Serializable]
        public class ToyPosition
        {
            public GameObject toy;
            public string toyType;
            public bool right;

            //Constructor
            public ToyPosition(GameObject Toy, string ToyType, bool Right)
            {
                toy = Toy;
                toyType = ToyType;
                right = Right;
            }
        }
        #endregion
    }
}
