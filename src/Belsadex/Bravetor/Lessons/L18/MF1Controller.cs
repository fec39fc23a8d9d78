/*
 * A two-choice listening game: each round a voice names one family member, and the child must tap
 * that member out of the two shown on screen. Start registers one objective per entry in
 * totalFamilyMembers and runs intro, which starts the music, builds the first round and opens its
 * objective under the correct member's name. AnimalClickNotification reports Correct or Incorrect
 * to the game manager while _playing is set. The feedback overrides return how long their audio
 * lasts. CO1 leads into the present-box stage through OpenBoxState, and NextObjective either
 * builds the next round or leaves the game after the last one.
 */
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Lessons.MF;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L18
{
    public class MF1Controller : MFGameController
    {
        public GameObject cowy;
        /// <summary>
        /// Each name must match a child object of "Family", because initializeRound looks members
        /// up with FindChild; its count of four is the number of objectives registered.
        /// </summary>
        private List<string> totalFamilyMembers = new List<string>() { "Mom", "Dad", "Grandma", "Grandpa" };
        /// <summary>
        /// Each round removes its correct pick from this list, so a member is the correct answer at
        /// most once per game.
        /// </summary>
        private List<string> availableFamilyMembers = new List<string>() { "Mom", "Dad", "Grandma", "Grandpa" };

        private Transform _familyTransform;
        /// <summary>
        /// Slot 0 is the member on the left and slot 1 the member on the right.
        /// </summary>
        private GameObject[] currentFamilyMembers = new GameObject[2];
        /// <summary>
        /// Tells which slot holds the correct member; clicks, objective names and topic voices all
        /// read it.
        /// </summary>
        private bool _correctIsRight;
        /// <summary>
        /// Clicks are ignored while this is false, which covers the round's spoken introduction and
        /// the time after a correct answer.
        /// </summary>
        private bool _playing;
        /// <summary>
        /// Set just before "Incorrect" is sent, so FA1 and CU1 can play the "nono" animation on the
        /// member that was tapped.
        /// </summary>
        private GameObject _incorrectAnimalClicked;
        public OpenBoxState _openBoxState;
        /// <summary>
        /// Gap added after each voice clip so clips do not overlap; it is also used as a tween
        /// duration and as the sequence gap in TopicSequence.
        /// </summary>
        public const float TIME_BETWEEN_SOUNDS = 0.3f;
        private float topicVoiceDelay;
        private const float LEFT_FAMILYMEMBER_POSITION = -6.25f;
        private const float RIGHT_FAMILYMEMBER_POSITION = 6.25f;
        /// <summary>
        /// Number of times RewardEarned plays the letter's second clip.
        /// </summary>
        private const short PHONICS_REPEATS = 3;


        void Awake()
        {
            // Done in Awake so the transform is ready before Start runs the first round.
            _familyTransform = GameObject.Find("Family").transform;
        }

        protected override void Start()
        {
            base.Start();
            _incorrectAnimalClicked = null;
            _openBoxState = FindObjectOfType<OpenBoxState>();
            // Four objectives, one per family member.
            Register(totalFamilyMembers.Count);
            StartCoroutine(intro());

        }

        IEnumerator intro()
        {
            _playing = false;
            AudioEngine.Sound("Game/Music", "music", ".wav")
                .SetVolume(5f)
                .Loop(true)
                .Play(false);
            _gameManager.SendMessage("StartLesson");
            yield return StartCoroutine(initializeRound());
            yield return new WaitForSeconds(1.5f);
            // The objective is named after the correct member's object name, such as "Mom".
            _gameManager.SendMessage("StartObjective", _correctIsRight ? currentFamilyMembers[1].name : currentFamilyMembers[0].name);
            yield return new WaitForSeconds(topicVoiceDelay);
            _playing = true;
        }

        /// <summary>
        /// Toggles both the Animator and the Renderer, so a hidden member neither draws nor keeps
        /// animating.
        /// </summary>
        private void enableAnimal(GameObject animal, bool enable)
        {
            animal.GetComponent<Animator>().enabled = enable;
            animal.GetComponent<Renderer>().enabled = enable;
        }

        IEnumerator initializeRound()
        {

            // Example: in round one any of the four names can be picked; if it is "Dad", round two
            // picks from Mom, Grandma and Grandpa.
            string correctAnimal = availableFamilyMembers[Random.Range(0, availableFamilyMembers.Count)];
            availableFamilyMembers.Remove(correctAnimal);
            string incorrectAnimal = string.Empty;

            // incorrect animal:
            do
            {
                // Drawn from the full list, so a member that was correct in an earlier round can
                // appear as the wrong choice; the loop repeats until the name differs from the
                // correct one.
                incorrectAnimal = totalFamilyMembers[Random.Range(0, totalFamilyMembers.Count)];
            } while (correctAnimal == incorrectAnimal);

            // select which animal is going to be where
            _correctIsRight = Random.Range(0f, 1f) < 0.5f;
            // About a 50% chance for each side, set by the Random.Range(0f, 1f) < 0.5f draw just
            // above.
            if (_correctIsRight)
            {
                currentFamilyMembers[1] = _familyTransform.FindChild(correctAnimal).gameObject;
                currentFamilyMembers[0] = _familyTransform.FindChild(incorrectAnimal).gameObject;
            }
            else
            {
                currentFamilyMembers[0] = _familyTransform.FindChild(correctAnimal).gameObject;
                currentFamilyMembers[1] = _familyTransform.FindChild(incorrectAnimal).gameObject;
            }

            // Hides every child of "Family" except the two members chosen for this round.
            for (int i = 0; i < _familyTransform.childCount; i++)
            {
                if (_familyTransform.GetChild(i) != currentFamilyMembers[0].transform
                    && _familyTransform.GetChild(i) != currentFamilyMembers[1].transform)
                {
                    enableAnimal(_familyTransform.GetChild(i).gameObject, false);
                }
            }

            // move scene elements
            if (round > 0)
            {
                // Runs only from the second round on. When the box opened, the scene elements were
                // moved outside, so here they slide back in and the background for this round is
                // tweened to the origin. Example: round 1 uses laterBackground[0].
                AudioEngine.Sound("Game/Table", "table", ".wav")
                    .SetVolume(10f)
                    .Play(false);

                StartCoroutine(moveSceneElements(false));
                laterBackground[round - 1].transform.DOMove(Vector3.zero, TIME_BETWEEN_SOUNDS);
            }

            // Each voice below waits for its clip length plus TIME_BETWEEN_SOUNDS before the next
            // step, so lines play one after another.
            yield return new WaitForSeconds(1f);
            yield return new WaitForSeconds(AudioEngine.Voice("Other/01")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);


            // Cowy is placed at the origin and shown before either family member.
            cowy.transform.position = Vector3.zero;
            enableAnimal(cowy, true);
            cowy.GetComponent<Animator>().SetTrigger("show");
            yield return new WaitForSeconds(AudioEngine.Voice("Other/02", string.Empty, ".mp3")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);

            yield return new WaitForSeconds(AudioEngine.Voice("Other/04")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);


            // The left member appears and is introduced first, and its name is spoken.
            currentFamilyMembers[0].transform.position = new Vector3(LEFT_FAMILYMEMBER_POSITION, 0, 0);
            enableAnimal(currentFamilyMembers[0], true);
            currentFamilyMembers[0].GetComponent<Animator>().SetTrigger("show");
            yield return new WaitForSeconds(AudioEngine.Voice("Other/05", string.Empty, ".mp3")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);

            yield return new WaitForSeconds(AudioEngine.Voice("Other/07", string.Empty, ".mp3")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);

            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + currentFamilyMembers[0].name, string.Empty, ".mp3")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);





            // Then the right member appears and is named the same way.
            currentFamilyMembers[1].transform.position = new Vector3(RIGHT_FAMILYMEMBER_POSITION, 0, 0);
            enableAnimal(currentFamilyMembers[1], true);
            currentFamilyMembers[1].GetComponent<Animator>().SetTrigger("show");
            yield return new WaitForSeconds(AudioEngine.Voice("Other/09", string.Empty, ".mp3")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);

            yield return new WaitForSeconds(AudioEngine.Voice("Topics/" + currentFamilyMembers[1].name, string.Empty, ".mp3")
                .SetPriority(1000)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS);
        }

        /// <summary>
        /// After a 3 s pause, waits until the present has appeared and grown. It then drops both
        /// members and Cowy off screen, staggered by 0.2 s, and hides them only after each tween
        /// has had time to finish.
        /// </summary>
        public IEnumerator changeToOpenBoxState()
        {
            yield return new WaitForSeconds(3f);

            // launch open box on presentcontroller
            yield return StartCoroutine(_openBoxState.startStage());

            Vector3 pos = currentFamilyMembers[0].transform.position;
            currentFamilyMembers[0].transform.DOMove(new Vector3(pos.x, -15f, pos.z), 0.6f);
            yield return new WaitForSeconds(0.2f);
            pos = currentFamilyMembers[1].transform.position;
            currentFamilyMembers[1].transform.DOMove(new Vector3(pos.x, -15f, pos.z), 0.6f);
            yield return new WaitForSeconds(0.2f);
            pos = cowy.transform.position;
            cowy.transform.DOMove(new Vector3(pos.x, -10f, pos.z), 0.5f);
            yield return new WaitForSeconds(0.5f);

            // At this point the left drop started 0.9 s ago, the right one 0.7 s ago and Cowy's
            // 0.5 s ago, so all three tweens have ended.
            enableAnimal(currentFamilyMembers[0], false);
            enableAnimal(currentFamilyMembers[1], false);
            enableAnimal(cowy, false);
        }

        public void changeToPaintState()
        {
            // Reached through OpenBoxState.finishStage once the present has been opened.
            StartCoroutine(paintState.startStage());
        }

        public void playLetterVoice()
        {
            // Speaks the letter for the current round; PresentBox calls it on a delay so it
            // follows the box-opening voice.
            AudioEngine.Voice("Topics/" + paintState.lettersName[round], string.Empty, ".mp3")
                .SetPriority(1000)
                .Play(false);
        }
        /// <summary>
        /// For each scene element, plays three sounds and tweens it over 1 s with an OutBack ease,
        /// either to its outside position or back to its initial one. Elements start 0.1 s apart,
        /// and a final 1 s wait covers the last tween.
        /// </summary>
        public IEnumerator moveSceneElements(bool outside)
        {

            for (int i = 0; i < sceneObjectsToMove.Length; i++)
            {
                AudioEngine.Sound("Game/Clock", "clock")
                .SetVolume(10f)
                .Play(false);
                AudioEngine.Sound("Game/Shelf", "shelf", ".wav")
                .SetVolume(10f)
                .Play(false);
                AudioEngine.Sound("Game/Table", "table", ".wav")
                .SetVolume(10f)
                .Play(false);
                if (outside)
                {
                    sceneObjectsToMove[i].objectToMove.transform.DOMove(sceneObjectsToMove[i].outsidePosition, 1f).SetEase(Ease.OutBack);
                }
                else
                {
                    sceneObjectsToMove[i].objectToMove.transform.DOMove(sceneObjectsToMove[i].initialPosition, 1f).SetEase(Ease.OutBack);
                }

                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(1f);
        }

        public void backButton()
        {
            BackPressed();
        }

        /// <summary>
        /// Tells the game manager first and then the app controller to leave the game.
        /// </summary>
        public override void ExitGame()
        {
            _gameManager.Exit();
            AppController.GetInstance().ExitGame(true);
        }

        /// <summary>
        /// Builds the bell sound without playing it; it plays when TopicSequence adds it to the
        /// sequence.
        /// </summary>
        private AudioSetup playBell()
        {
            return AudioEngine.Sound("Ting")
                .SetPriority(7)
                .SetFromBundle(false);
        }

        /// <summary>
        /// The tap counts as correct only if the tapped object is in the slot that _correctIsRight
        /// points to. A correct tap clears _playing, so later taps are ignored until the next round
        /// starts.
        /// </summary>
        public void AnimalClickNotification(GameObject animal)
        {
            if (_playing)
            {
                if ((_correctIsRight && animal == currentFamilyMembers[1]) || (!_correctIsRight && animal == currentFamilyMembers[0]))
                {
                    _playing = false;
                    _gameManager.SendMessage("Correct");
                    _gameManager.SendMessage("FinishObjective");
                }
                else
                {
                    // A wrong tap is ignored while that member's layer-0 animation state is tagged
                    // "nono", so repeated taps during the head shake are not reported again.
                    if (!animal.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("nono"))
                    {
                        _incorrectAnimalClicked = animal;
                        _gameManager.SendMessage("Incorrect");
                    }
                }
            }
        }

        /// <summary>
        /// Only configured here; it plays when added to a sequence.
        /// </summary>
        AudioSetup topicVoice()
        {
            return AudioEngine.Voice("Topics/" + currentFamilyMembers[_correctIsRight ? 1 : 0].name, string.Empty, ".mp3")
                .SetPriority(1000);
        }

        /// <summary>
        /// Queues the prompt "G1/24", then the bell 0.3 s later, then the correct member's name
        /// another 0.3 s later. It plays the sequence and returns its length, which G1, G2 and G3
        /// all use.
        /// </summary>
        float TopicSequence()
        {
            var sequence = AudioEngine.VoiceSequence("G1");
            sequence.Add(AudioEngine.Voice("G1/24", string.Empty, ".mp3")
                    .SetPriority(7), 0)
                .Add(playBell(), TIME_BETWEEN_SOUNDS)
                .Add(topicVoice(), TIME_BETWEEN_SOUNDS)
                .Play();
            return sequence.GetLength(false);
        }

        public override IEnumerator NextObjective()
        {
            // The round after the last objective ends the game: a 3 s pause, then the back-button
            // path.
            bool lastRound = round == totalObjectives;
            if (!lastRound)
            {
                yield return new WaitForSeconds(1.5f);
                yield return StartCoroutine(initializeRound());
                _gameManager.SendMessage("StartObjective", _correctIsRight ? currentFamilyMembers[1].name : currentFamilyMembers[0].name);
                yield return new WaitForSeconds(topicVoiceDelay);
                _playing = true;
            }
            else
            {
                yield return new WaitForSeconds(3f);
                backButton();
            }
        }

        /// <summary>
        /// Plays one of three praise clips at random and runs the base reward at the same time.
        /// After the praise plus 1 s, it plays the round letter's clip, then 1 s later plays the
        /// letter's "2" clip three times, 0.6 s apart, if that clip exists.
        /// </summary>
        public override IEnumerator RewardEarned()
        {
            float delay = 0;
            int rnd = Random.Range(0, 3);
            switch (rnd)
            {
                case 0:
                    delay = AudioEngine.Voice("CO1/60", string.Empty, ".mp3")
                        .SetPriority(10)
                        .Play(false)
                        .GetLength();
                    break;
                case 1:
                    delay = AudioEngine.Voice("CO1/61", string.Empty, ".mp3")
                        .SetPriority(10)
                        .Play(false)
                        .GetLength();
                    break;
                case 2:
                    delay = AudioEngine.Voice("CO1/63", string.Empty, ".mp3")
                        .SetPriority(10)
                        .Play(false)
                        .GetLength();
                    break;
            }
            StartCoroutine(base.RewardEarned());
            yield return new WaitForSeconds(delay + 1);

            yield return new WaitForSeconds(AudioEngine.Voice("Other/" + paintState.lettersName[round], string.Empty)
                .SetPriority(10)
                .Play(false)
                .GetLength() + 1);

            var voice = AudioEngine.Voice("Other/" + paintState.lettersName[round] + "2");
            if (voice.IsValid())
            {
                for (int i = 0; i < PHONICS_REPEATS; i++)
                {
                    voice.SetPriority(10)
                         .Play(false);
                    yield return new WaitForSeconds(0.6f);
                }
            }
        }

        public override float G1()
        {
            DebugSystem.Log("G1");
            return TopicSequence();
        }

        public override float G2()
        {
            DebugSystem.Log("G2");
            return TopicSequence();
        }

        public override float G3()
        {
            DebugSystem.Log("G3");
            return TopicSequence();
        }

        /// <summary>
        /// Plays one of three praise clips, starts the "happy" animation on both members and Cowy,
        /// and starts the move to the box stage. It returns only the short gap, because that
        /// transition runs on its own coroutine.
        /// </summary>
        public override float CO1(int timesRight)
        {
            DebugSystem.Log("CO1");
            int rnd = Random.Range(0, 3);
            switch (rnd)
            {
                case 0:
                    AudioEngine.Voice("CO1/37", string.Empty, ".mp3")
                        .SetPriority(9)
                        .Play(false);
                    break;
                case 1:
                    AudioEngine.Voice("CO1/38", string.Empty, ".mp3")
                        .SetPriority(9)
                        .Play(false);
                    break;
                case 2:
                    AudioEngine.Voice("CO1/39", string.Empty, ".mp3")
                        .SetPriority(9)
                        .Play(false);
                    break;
            }
            currentFamilyMembers[0].GetComponent<Animator>().SetTrigger("happy");
            currentFamilyMembers[1].GetComponent<Animator>().SetTrigger("happy");
            cowy.GetComponent<Animator>().SetTrigger("happy");

            StartCoroutine(changeToOpenBoxState());

            return TIME_BETWEEN_SOUNDS;
        }

        /// <summary>
        /// Stops any clip still playing under the "Wrong" name so the new one does not overlap it.
        /// The return value is the clip length plus 0.3 s plus 1 s.
        /// </summary>
        public override float FA1(int timesWrong)
        {
            DebugSystem.Log("FA1");
            AudioEngine.StopSound("Wrong");
            _incorrectAnimalClicked.GetComponent<Animator>().SetTrigger("nono");
            return AudioEngine.Voice("FA1/1", "Wrong")
                .SetPriority(8)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS + 1;
        }

        /// <summary>
        /// Behaves the same as FA1.
        /// </summary>
        public override float CU1(int timesWrong)
        {
            DebugSystem.Log("CU1");
            AudioEngine.StopSound("Wrong");
            _incorrectAnimalClicked.GetComponent<Animator>().SetTrigger("nono");
            return AudioEngine.Voice("FA1/1", "Wrong")
                .SetPriority(8)
                .Play(false)
                .GetLength() + TIME_BETWEEN_SOUNDS + 1;
        }

        /// <summary>
        /// E1, B1 and B2 only log and return a zero duration.
        /// </summary>
        public override float E1()
        {
            DebugSystem.Log("E1");
            return 0;
        }

        public override float B1()
        {
            DebugSystem.Log("B1");
            return 0;
        }

        public override float B2()
        {
            DebugSystem.Log("B2");
            return 0;
        }
    }
}
