using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Belsadex.Bravetor.Model;
using Belsadex.Bravetor.Analytics;
using Belsadex.Bravetor.Core.Audio;

/// <summary>
/// Base for word-recognition tests: runs intro, rounds and instructions, adapts level 1-6 from
/// answers and idle time, and reports results at the end. Subclasses supply the layout and the
/// hints.
/// </summary>
public abstract class MinigameTest : MonoBehaviour {

	/// <summary>
	/// Elements.
	/// </summary>
	[System.Serializable]
	public class Element {
		public AudioSetup wordAudio;
		public Word word;
	}

	/// <summary>
	/// Objective.
	/// </summary>
	[System.Serializable]
	public class Objective {
		public Element element;
		public int corrects;
		public int attempts;

		public Objective(Element element) {
			this.element = element;
		}
	}

	/// <summary>
	/// Animals.
	/// </summary>
	[System.Flags]
	public enum Animal {
		Cowy = 1,
		Elliot = 2
	}

	/// <summary>
	/// Scene reference
	/// </summary>
	public CanvasGroup mainCanvasGroup;

	/// <summary>
	/// Voices path
	/// </summary>
	private string m_voicesPath;

	/// <summary>
	/// Afk time value per level.
	/// </summary>
	private const float AFK_TIMEOUT = 3f;
	private const float FINISH_TIMEOUT = 2f;
	private const float INTRO_DELAY = 1f;

	/// <summary>
	/// The elements to the minigame
	/// </summary>
	protected List<Element> elements;

	/// <summary>
	/// Objectives of the minigame
	/// </summary>
	private List<Objective> m_objectives = new List<Objective>();

	/// <summary>
	/// The objective.
	/// </summary>
	protected Objective currentObjective;

	/// <summary>
	/// The anulated time counting.
	/// </summary>
	private float m_afkTimePassed;

	/// <summary>
	/// Activator to count afk time.
	/// </summary>
	private bool m_countAFKtime;

	/// <summary>
	/// Round counter.
	/// </summary>
	private int m_round;

	/// <summary>
	/// The interactable.
	/// </summary>
	protected bool interactable;

	/// <summary>
	/// The animal selected.
	/// </summary>
	protected Animal animalSelected;

	/// <summary>
	/// Afk times per round
	/// </summary>
	protected int afkTimes;

	/// <summary>
	/// Incorrect times accumulated.
	/// </summary>
	protected int incorrectTimes;

	/// <summary>
	/// Consecutive correctness
	/// </summary>
	protected int correctConsecutive;

	/// <summary>
	/// Consecutive inccorrecness
	/// </summary>
	protected int incorrectConsecutive;

	/// <summary>
	/// Determines if a test has been completed or not.
	/// </summary>
	protected bool testCompleted;

	protected ActivityInterface m_activity;

	/// <summary>
	/// Initial level of the minigame.
	/// </summary>
	protected int m_initialLevel;

	/// <summary>
	/// Actual level of the minigame.
	/// </summary>
	protected int m_level;

	/// <summary>
	/// Timeout value per level.
	/// </summary>
	private float m_timeOutValue;

	/// <summary>
	/// Max time in one level
	/// </summary>
	private float m_timeToLevelUpValue;

	/// <summary>
	/// Correct clicks to level up.
	/// </summary>
	private int m_correctValueToLevelUp;

	/// <summary>
	/// Wrong clicks to level down.
	/// </summary>
	private int m_wrongValueToLevelDown;

	/// <summary>
	/// Root folder for every voice clip of the test; level folders such as "Easy/1" are appended to
	/// it.
	/// </summary>
	void Awake() {
		m_voicesPath = "MinigameTest/";
	}

	void Start() {
		SetEventsParameters ();
		SendEnterEvent ();
		AppearEffect ();
	}

	public virtual void Update() {
		CountAFKTime ();
		CheckAFKTime ();
		SetInteraction ();
	}

	#region Analytics

	/// <summary>
	/// Sets the events parameters.
	/// </summary>
	private void SetEventsParameters() {

		var activity = AppController.GetInstance ().GetLastActivity ();

		// Set Parameters
		Events.SetContextParam (Events.Context.MinigameTest, Events.Parameter.Activity, activity.ID);
		Events.SetContextParam (Events.Context.MinigameTest, Events.Parameter.Type, activity.Type);
		Events.SetContextParam (Events.Context.MinigameTest, Events.Parameter.Category, activity._categoryManager.Name);
		Events.SetContextParam (Events.Context.MinigameTest, Events.Parameter.Topic, activity.GetTopicMgr ().ID);
		Events.SetContextParam (Events.Context.MinigameTest, Events.Parameter.Partner, activity.Partner);
	}

	/// <summary>
	/// Sends the enter event.
	/// </summary>
	private void SendEnterEvent(){
		Events.MinigameTestEV.SendTestEnter ();
	}

	/// <summary>
	/// Sends the exit event.
	/// </summary>
	private void SendExitEvent() {

		// Keys are built from Successes_VS_Attempts in lower case, e.g. ".objective2" and
		// ".<word>"; two objectives with the same word name would throw on Add.
		var params_list = new Dictionary<string, object> ();

		// Compute overall results
		float corrects = 0.0f;
		float attempts = 0.0f;

		Hashtable ht = new Hashtable ();

		// Per-objective results
		for (int i = 0; i < m_objectives.Count; i++) {
			var objective = m_objectives [i];

			float success_vs_attempts = 0.0f;

			if (objective.attempts > 0) {
				// Because Correct sets corrects to 1, a word answered wrong twice and then right
				// gives 1 / 3 = 0.33.
				success_vs_attempts = (float)objective.corrects / (float)objective.attempts;
			}

			corrects += objective.corrects;
			attempts += objective.attempts;

			var param_name = Events.Parameter.Successes_VS_Attempts.ToString ().ToLower () + ".objective" + (i + 1);
			params_list.Add (param_name, success_vs_attempts);

            var word_param_name = Events.Parameter.Successes_VS_Attempts.ToString().ToLower() + "." + objective.element.word.name.ToLower();
            params_list.Add (word_param_name, success_vs_attempts);

            // Each word holds [corrects, misses]; with corrects 1 and attempts 3 that is ["1",
            // "2"].
            ht.Add (objective.element.word.name.ToLower (), new string[2] { objective.corrects.ToString(), (objective.attempts - objective.corrects).ToString() });
		}

		var overall_success_vs_attempts = 0.0f;
		if (attempts > 0.0f) {
			overall_success_vs_attempts = corrects / attempts;
		}
		var overall_param_name = Events.Parameter.Successes_VS_Attempts.ToString ().ToLower () + ".overall";
		params_list.Add (overall_param_name, overall_success_vs_attempts);

        // Set objectives param
        params_list.Add (Events.Parameter.Objectives.ToString().ToLower(), ht);

		// Set child level param
        params_list.Add (Events.Parameter.Child_Level.ToString().ToLower(), GetTopicLevel());

		Events.MinigameTestEV.SendTestExit (params_list);
	}

	#endregion

	#region Animations

	/// <summary>
	/// Initial appear animation
	/// </summary>
	private void AppearEffect(){
		RectTransform rectTransform = mainCanvasGroup.transform as RectTransform;

		rectTransform.localScale = Vector3.zero;
		// Starting at 359.9 degrees with FastBeyond360 makes the panel spin almost one full turn
		// while it grows from zero.
		rectTransform.rotation = Quaternion.Euler (new Vector3 (0, 0, 359.9f));

		rectTransform.DOScale (Vector3.one, 1f);
		rectTransform.DORotate (Vector3.zero, 1f, RotateMode.FastBeyond360);

		AudioEngine.Sound ("MinigameTest/MinigameStart", "", "").Play ();
	}

	#endregion

	#region AFK

	/// <summary>
	/// Counting of afk time.
	/// </summary>
	private void CountAFKTime(){
		if (m_countAFKtime) {
			m_afkTimePassed += Time.deltaTime;
		}
	}

	/// <summary>
	/// Restart the AFK time 
	/// </summary>
	private void RestartAFKTime() {
		m_afkTimePassed = 0;
		m_countAFKtime = true;
	}

	/// <summary>
	/// Check when was consumed the afk time and let play another instruction
	/// </summary>
	private void CheckAFKTime() {
		// After 3 seconds of idle time the instruction is replayed and counting stops until it has
		// finished playing again.
		if (m_afkTimePassed >= AFK_TIMEOUT) {
			afkTimes++;
			m_afkTimePassed = 0;
			m_countAFKtime = false;

			PlayInstruction ();
		}
	}

	/// <summary>
	/// Set interaction of gaming section and scene handler
	/// </summary>
	private void SetInteraction() {
		mainCanvasGroup.interactable = interactable;
	}

	#endregion

	#region Minigame handling

	/// <summary>
	/// Init minigame with the specified level and activity (video content) passed from other scene.
	/// Normally activityInterface does has one object, because it is collected on its moment.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="activity">Activity.</param>
	public void Init(int level, ActivityInterface activity) {
        // Set before loading any clip so that all voices in this test are loaded outside bundles.
        AudioEngine.instance.defaultFromBundle = false;
		Setup (level, activity);
		SetupMinigame ();
		StartTest ();
	}

	/// <summary>
	/// Setup the specified level and activity.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="activity">Activity.</param>
	public void Setup(int level, ActivityInterface activity) {
		interactable = false;
		m_initialLevel = level;
		m_level = level;
		m_activity = activity;

		// Shuffling changes the activity's own word list; only the first four words after
		// shuffling are used, so the list needs at least four.
		activity.words.Shuffle ();

		// Elements getting from activity passed as param
		elements = new List<Element> ();
		m_objectives = new List<Objective>();
		for (int i = 0; i < 4; i++) {
			Element element = new Element ();
			element.word = activity.words [i];
			elements.Add (element);
			Objective objective = new Objective (element);
			m_objectives.Add (objective);
		}

		// Randomize objectives, not the elements
		m_objectives.Shuffle ();

		// Values of minigame controlling from config file
		m_timeOutValue = ConfigJSONReader.getLevelsConfig ().ToFloat("timeoutValue", 0f);
		m_timeToLevelUpValue = ConfigJSONReader.getLevelsConfig().ToFloat("timeLevelUpValue", 0f);
		m_correctValueToLevelUp = ConfigJSONReader.getLevelsConfig ().ToInt ("levelUpValue", 0);
		m_wrongValueToLevelDown = ConfigJSONReader.getLevelsConfig ().ToInt ("levelDownValue", 0);
	}

	/// <summary>
	/// Plays the instruction according to the actual level.
	/// </summary>
	private void PlayInstruction() {

		AudioEngine.StopAllVoices ();

		// Makes a audio sequence cached to play the voice and after some delay starts can play down in the level script
		AudioSequence sequence = null;

		// Levels 1-2 and any value outside 1-6 use the easy instruction.
		switch(m_level) {
		case 1:
		case 2:
		default:
			sequence = EasyInstruction ();
			break;
		case 3:
		case 4:
			sequence = MediumInstruction ();
			break;
		case 5:
		case 6:
			sequence = HardInstruction ();
			break;
		}

		// Play the audio
		sequence.Play ();

		float seconds = sequence.GetLength ();

		// The tween only works as a timer of the sequence length; the "AFK" id lets Correct cancel
		// it before it re-enables input.
		DOTween.To(()=> seconds, x=> seconds = x, 0, seconds).
		OnComplete(()=>{
			interactable = true;
			TryShowHint();
			RestartAFKTime();
		}).SetId("AFK");
	}

	/// <summary>
	/// Interactions by easy instruction.
	/// </summary>
	/// <returns>The instruction.</returns>
	private AudioSequence EasyInstruction() {
		AudioSequence newSequence = new AudioSequence ("Instruction", AudioCategory.voice);
		AudioSetup instructionVoice = new AudioSetup (m_voicesPath + "Easy/1", "Instruction", ".wav", AudioCategory.voice);
		AudioSetup instructionSound = new AudioSetup ("General/Ting", "Instruction", ".wav", AudioCategory.sound);
		AudioSetup wordAudio = currentObjective.element.wordAudio;

		newSequence.Add (instructionVoice, 0);
		newSequence.Add (instructionSound, 0);
		newSequence.Add (wordAudio, 0);

		return newSequence;
	}

	/// <summary>
	/// Interactions by medium instruction
	/// </summary>
	/// <returns>The instruction.</returns>
	private AudioSequence MediumInstruction() {
		AudioSequence newSequence = new AudioSequence ("Instruction", AudioCategory.voice);
		AudioSetup instructionVoice = new AudioSetup (m_voicesPath + "Medium/1" + animalSelected.ToString(), "Instruction", ".wav", AudioCategory.voice);
		AudioSetup instructionSound = new AudioSetup ("General/Ting", "Instruction", ".wav", AudioCategory.sound);
		AudioSetup wordAudio = currentObjective.element.wordAudio.SetID("Instruction");

		newSequence.Add (instructionVoice, 0);
		newSequence.Add (instructionSound, 0);
		newSequence.Add (wordAudio, 0);

		return newSequence;
	}

	/// <summary>
	/// Interactions by hard instruction
	/// </summary>
	/// <returns>The instruction.</returns>
	private AudioSequence HardInstruction() {
		AudioSequence newSequence = new AudioSequence ("Instruction", AudioCategory.voice);
		AudioSetup instructionVoice = new AudioSetup (m_voicesPath + "Hard/1" + animalSelected.ToString(), "Instruction", ".wav", AudioCategory.voice);
		AudioSetup instructionSound = new AudioSetup ("General/Ting", "Instruction", ".wav", AudioCategory.sound);
		AudioSetup wordAudio = currentObjective.element.wordAudio.SetID("Instruction");
		AudioSetup instructionVoice2 = new AudioSetup (m_voicesPath + "Hard/2", "Instruction", ".wav", AudioCategory.voice);

		newSequence.Add (instructionVoice, 0);
		newSequence.Add (instructionSound, 0);
		newSequence.Add (wordAudio, 0);
		newSequence.Add (instructionVoice2, 0);

		return newSequence;
	}

	/// <summary>
	/// Tries the show hint.
	/// </summary>
	public void TryShowHint() {
		// Hint shows after two misses or two idle replays in the current round.
		if (incorrectTimes >= 2 || afkTimes >= 2) {
			ShowHint ();
		}
	}

	#region Hints

	/// <summary>
	/// Easy Hint
	/// </summary>
	public abstract void EasyHint();

	/// <summary>
	/// Medium Hint
	/// </summary>
	public abstract void MediumHint();

	/// <summary>
	/// Hard Hint
	/// </summary>
	public abstract void HardHint();

	/// <summary>
	/// Shows the hint.
	/// </summary>
	public virtual void ShowHint(){
		switch (m_level) {
		case 1:
		case 2:
		default:
			EasyHint ();
			break;
		case 3:
		case 4:
			MediumHint ();
			break;
		case 5:
		case 6:
			HardHint ();
			break;
		}
	}

	#endregion

	#region Rounds

	/// <summary>
	/// Start the test
	/// </summary>
	private void StartTest() {
		PlayIntro ();
	}

	/// <summary>
	/// Plays the intro.
	/// </summary>
	private void PlayIntro() {
		AudioSetup intro = AudioEngine.Voice (m_voicesPath + "Intro/Intro", "Intro", ".wav").SetDelay(INTRO_DELAY);
		intro.Play ();

		// The intro delay is added because GetLength does not include it, so the round starts once
		// the voice has finished.
		float seconds = intro.GetLength() + INTRO_DELAY;

		DOTween.To (() => seconds, x => seconds = x, 0, seconds).
		OnComplete (() => {
			this.StartRound ();
		});
	}

	/// <summary>
	/// Setups the minigame.
	/// </summary>
	public abstract void SetupMinigame();

	/// <summary>
	/// Starts the round.
	/// </summary>
	public virtual void StartRound() {
		if (m_round < elements.Count) {
			SelectNextElement ();
			PlayInstruction ();
		} else {
			Finish ();
		}
	}

	/// <summary>
	/// Correct the specified startRound.
	/// </summary>
	/// <param name="startRound">If set to <c>true</c> start round.</param>
	public virtual void Correct(bool startRound) {
		interactable = false;

		m_countAFKtime = false;
		afkTimes = 0;

		// Stops pending timers of the previous answer or instruction so they can't turn on input
		// or restart idle counting after a correct answer.
		StopAllCoroutines ();
		DOTween.Kill ("Incorrect");
		DOTween.Kill ("AFK");

		AudioEngine.StopAllVoices();

		AudioSetup correct = AudioEngine.Voice (m_voicesPath + "Correct/Correct", "Correct", ".wav");
		correct.Play ();
		float seconds = correct.GetLength();

		DOTween.To(()=> seconds, x=> seconds = x, 0, seconds).
		OnComplete(()=>{
			// Subclasses pass false to control the next round themselves.
			if(startRound) StartRound ();
		});

		incorrectTimes = 0;
		correctConsecutive++;
		incorrectConsecutive = 0;
		// Set, not incremented, so each word counts at most one correct answer.
		currentObjective.corrects = 1;
		currentObjective.attempts += 1;

		CheckEffectiveLevel ();
	}

	/// <summary>
	/// Incorrect this instance.
	/// </summary>
	public virtual void Incorrect() {
		// Input stays enabled during the incorrect feedback; only idle counting is paused until it
		// has played.
		m_countAFKtime = false;
		incorrectTimes += 1;
		incorrectConsecutive += 1;
		correctConsecutive = 0;
		afkTimes = 0;

		if (incorrectTimes >= 2) {
			// Reset after the hint so the next hint needs two more misses.
			incorrectTimes = 0;
			ShowHint ();
		}
			
		AudioEngine.StopVoice("Instruction");
		AudioSetup incorrect = AudioEngine.Voice (m_voicesPath + "Incorrect/Incorrect", "Incorrect", ".wav");
		incorrect.Play ();
		float seconds = incorrect.GetLength();
		DOTween.To(()=> seconds, x=> seconds = x, 0, seconds).
		OnComplete(()=>{
			RestartAFKTime();
		}).SetId("Incorrect");	

		currentObjective.attempts += 1;

		CheckEffectiveLevel ();
	}


	/// <summary>
	/// Finish this instance.
	/// </summary>
	public virtual void Finish() {
		testCompleted = true;

		AudioSetup finishVoice = AudioEngine.Voice (m_voicesPath + "Finish/Finish", "Finish", ".wav");
		finishVoice.Play ();
		AudioEngine.Sound ("MinigameTest/Congratulations", "", "").Play ();
		float secondsVoice = finishVoice.GetLength ();
		float secondsTimeout = FINISH_TIMEOUT;
		DOTween.To (() => secondsVoice, x => secondsVoice = x, 0, secondsVoice).
		OnComplete (() => {
			DOTween.To (() => secondsTimeout, x => secondsTimeout = x, 0, FINISH_TIMEOUT).
			OnComplete (() => {
				DOTween.To( ()=> mainCanvasGroup.alpha, x=> mainCanvasGroup.alpha = x, 0, 0.3f).
				OnComplete (() => {
					this.Close ();
				});
			});
		});
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	public virtual void Close() {
        AudioEngine.StopAll ();
		CalculateTopicLevelChange ();
		SendExitEvent ();

		MinigameTestMgr.GetInstance().Close ();
	}

	#endregion

	#region Funcional

	/// <summary>
	/// Selects the next element.
	/// </summary>
	private void SelectNextElement() {
		currentObjective = m_objectives [m_round];
		m_round++;
	}
		
	#endregion

	#region Level controlling

	/// <summary>
	/// Checks the effective level.
	/// </summary>
	private void CheckEffectiveLevel() {
		// Level up is checked first, so when both thresholds are met the level only rises. With a
		// threshold of 0 from config, it rises on every answer.
		if (CheckLevelUp() && m_level < 6) {
			m_level++;
			correctConsecutive = 0;
		} else if (CheckLevelDown() && m_level > 1) {
			m_level--;
			// incorrectConsecutive is not reset here, so later misses can lower the level again
			// right away.
			incorrectTimes = 0;
		}
	}

	/// <summary>
	/// Logic for check level uping.
	/// </summary>
	/// <returns><c>true</c>, if level up was checked, <c>false</c> otherwise.</returns>
	private bool CheckLevelUp() {
		return correctConsecutive >= m_correctValueToLevelUp;
	}

	/// <summary>
	/// Logic for check level downing.
	/// </summary>
	/// <returns><c>true</c>, if level down was checked, <c>false</c> otherwise.</returns>
	private bool CheckLevelDown() {
		// Each idle replay counts as timeoutValue misses; with timeoutValue 0.5, two replays and
		// one miss give 2.0.
		float value = (afkTimes * m_timeOutValue) + incorrectConsecutive;
		return value >= m_wrongValueToLevelDown;
	}

	#endregion

	#region Calculate Level change

	/// <summary>
	/// Calculates the topic level change.
	/// </summary>
	private void CalculateTopicLevelChange() {
		var topic = GetTopic().Name;
		var user = RalrezoManager.GetInstance ().user;
		var child = user.getCurrentChild ();

		// The stored topic level moves by at most one step per test, however far the in-game level
		// moved.
		if (m_level > m_initialLevel) {
			child.levelUp (topic);
		} else if (m_level < m_initialLevel) {
			child.levelDown (topic);
		}
	}

	#endregion

	#region Getter

	/// <summary>
	/// Gets the topic.
	/// </summary>
	/// <returns>The topic.</returns>
	private TopicMgr GetTopic() {
		return m_activity._categoryManager._topicManager;
	}

    /// <summary>
    /// Gets the topic level.
    /// </summary>
    /// <returns>The topic level.</returns>
    private int GetTopicLevel () {
        var topic = GetTopic().Name;
        return RalrezoManager.GetInstance().user.getCurrentChild().GetLevelForTopic(topic);
    }

	#endregion

	#endregion

}
