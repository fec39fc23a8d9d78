/*
 * Runs a hide-and-seek lesson with five animals. On wake it builds a random order in which the
 * animals are asked for. On start it places all five at random spots and asks for the first,
 * waiting in Update while other sounds are still active. Each question sends StartObjective to the
 * game manager with a position word chosen from the world number and the current animal's hide
 * position, and the G1–G3 prompts voice that question. A correct answer (CO1) plays a success
 * voice and starts correct2, which advances the round, hides and lays out the animals again, and
 * then lets the marker call askAnimal; once five rounds are done, askAnimal leaves through the
 * back-button path.
 */
namespace Belsadex.Bravetor.Lessons
{
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belsadex.Bravetor.Lessons.Context;
using Belsadex.Bravetor.Core.Audio;
using UnityEngine;
using Belsadex.Utilities;	
	
	public class HAS2Controller : GameController {
		
		private const float MUSIC_VOLUME = .1f;
		
		public const float TIME_BETWEEN_SOUNDS = .3f;
		
		/// <summary>
		/// Assigned in Awake and cleared in OnDestroy, so it refers to this controller only while
		/// it exists.
		/// </summary>
		public static HAS2Controller instance;
		
		public int numWorld;
		
		/// <summary>
		/// Entry i is the animal asked for in round i; Awake refills it with five entries.
		/// </summary>
		public EAnimalsHAS2[] animalOrder;
		/// <summary>
		/// Round counter: only correct2 advances it, and a value of 5 means every round is done.
		/// </summary>
		public int currentAnimal;
		/// <summary>
		/// Indexed by the EAnimalsHAS2 value of each animal, not by round, so the slot order must
		/// match the enum values.
		/// </summary>
		public AnimalHAS2[] animals;
		public enum EState { start, finding, success };
		public EState state;

		public MarkerV2 markerV2;

		private HAS2Voices _gameVoices;

		/// <summary>
		/// Set in Start when sounds are still active; Update asks the first animal once none
		/// remain.
		/// </summary>
		private bool _needPlayIntroVoice;


		//--------------
		public EAnimalsHAS2 getCurrentAnimalType {
			get {
				return animalOrder [currentAnimal];
			}
		}
		
		public AnimalHAS2 getCurrentAnimal {
			get {
				// Maps round to animal, e.g. if animalOrder[2] is the enum with value 4, round 2
				// returns animals[4].
				return animals [(int)animalOrder [currentAnimal]];
			}
		}

		private void Awake() {
            instance = this;
			_gameVoices = GetComponent<HAS2Voices>();
            generateRandomAnimalOrder();
        }
		
		void Start() {
			Register (5);
			
			// The animals are placed before the first question because getObjective reads the
			// current animal's hide position.
			appearAllAnimals ();

			if (DestroyWhenFinish.soundsActive > 0)
			{
				_needPlayIntroVoice = true;
			}
			else
			{
				askAnimal();
			}
		}

		//--------------

		public void backButton()
        {
			BackPressed();
        }

		public override void ExitGame() {

			_gameManager.Exit();

			AppController.GetInstance().ExitGame(true);
		}

        void OnDestroy()
        {
            instance = null;
        }

        private void generateRandomAnimalOrder() 
		{
			animalOrder = new EAnimalsHAS2[5];

			for(int i = 0; i < 5; i++)
			{
				// Passes true to Util.getNoRepeatRandomInt only for the first slot; the rest of
				// the order comes from that helper.
				animalOrder [i] = (EAnimalsHAS2)Util.getNoRepeatRandomInt(5, (i == 0));
			}
		}

		public void correct()
		{
			_gameManager.SendMessage("Correct");
			_gameManager.SendMessage("FinishObjective");

			// FinishLesson is sent only when currentAnimal has already reached 5.
			if (currentAnimal >= 5)
			{
				_gameManager.SendMessage("FinishLesson");
			}
			
		}
		
		
		public void incorrect()
		{
			_gameManager.SendMessage("Incorrect");
		}
		
		
		IEnumerator correct2()
		{
			// The counter advances before the waits, so anything that reads the current animal
			// during the delays sees the next round.
			currentAnimal++;
			// Waits 5 s, hides all five animals, waits 3 s more, then lays them out at fresh
			// spots.
			yield return new WaitForSeconds(5f);
			
			for(int i = 0; i < 5; i++)
			{
				animals [i].hide();
			}
			
			yield return new WaitForSeconds(3f);
			appearAllAnimals ();
			markerV2.updateMarker ();
			// The next question is asked through the marker's callback, not directly from here.
			markerV2.setCallBack(askAnimal);
		}
		

		private void askAnimal()
		{
			// After round five (currentAnimal 5) the lesson exits through backButton instead of
			// asking again.
			if (currentAnimal >= 5)
			{
				backButton();
			}
			else
			{
				if(currentAnimal == 0)
				{
					// StartLesson is sent only before the first objective.
					_gameManager.SendMessage("StartLesson");
				}

				_gameManager.SendMessage("StartObjective", getObjective());
			}
		}
		
		private void appearAllAnimals()
		{
			List<int> usedPlaces = new List<int>();
			
			for(int i = 0; i < 5; i++)
			{
				int place;
				
				bool repeat;
				do
				{
					repeat = false;
					
					// Random.Range with int bounds excludes the maximum, so places run from 1 to
					// 8, one for each objective word.
					place = UnityEngine.Random.Range(1, 9);
					
					// Draws again until the spot is unused by earlier animals and allowed for this
					// one; each animal needs at least one allowed free spot, or this loop does not
					// end.
					repeat |= usedPlaces.Contains(place);
					repeat |= !animals[i].isPlaceAllowed(place);
					
				}while(repeat);
				
				usedPlaces.Add(place);
				
				animals[i].appear(place);
			}
		}
		

		public JaiHAS2 m_jai;

		public void appearJai()
		{
			m_jai.initJai();
		}

		public override float G1()
		{
			DebugSystem.Log("G1");
			AudioSequence audioSeq = AudioEngine.VoiceSequence("G1");
			AudioSetup part1 = _gameVoices.whereIs();
			AudioSetup part2 = _gameVoices.animalName();
			AudioSetup part3= _gameVoices.askingVoiceG1Part1();
			AudioSetup part4= _gameVoices.bell();
			AudioSetup part5 = _gameVoices.askingVoicePart2();
			// The first clip goes in at offset 0 and each later clip with TIME_BETWEEN_SOUNDS (0.3
			// s); the whole sequence length is returned to the caller.
			audioSeq.Add(part1, 0).Add(part2, TIME_BETWEEN_SOUNDS).Add(part3, TIME_BETWEEN_SOUNDS).Add(part4, TIME_BETWEEN_SOUNDS).Add(part5, TIME_BETWEEN_SOUNDS);
			audioSeq.Play();
			state = EState.finding;
			return audioSeq.GetLength();
		}

		public override float G2()
		{
			DebugSystem.Log("G2");
			AudioSequence audioSeq = AudioEngine.VoiceSequence("G2");
			AudioSetup part1 = _gameVoices.whereIs();
			AudioSetup part2 = _gameVoices.animalName();
			AudioSetup part3= _gameVoices.askingVoiceG2Part1();
			AudioSetup part4= _gameVoices.bell();
			AudioSetup part5 = _gameVoices.askingVoicePart2();
			audioSeq.Add(part1, 0).Add(part2, TIME_BETWEEN_SOUNDS).Add(part3, TIME_BETWEEN_SOUNDS).Add(part4, TIME_BETWEEN_SOUNDS).Add(part5, TIME_BETWEEN_SOUNDS);
			audioSeq.Play();
			state = EState.finding;
			return audioSeq.GetLength();
		}

		public override float G3()
		{
			DebugSystem.Log("G3");

			AudioSequence audioSeq = AudioEngine.VoiceSequence("G3");
			AudioSetup part1 = _gameVoices.whereIs();
			AudioSetup part2 = _gameVoices.animalName();
			AudioSetup part3= _gameVoices.askingVoiceG3Part1();
			AudioSetup part4= _gameVoices.bell();
			AudioSetup part5 = _gameVoices.askingVoicePart2();
			// G3 adds a sixth clip after the closing part it shares with G1 and G2.
			AudioSetup part6 = _gameVoices.askingVoiceG3Part3();
			audioSeq.Add(part1, 0).Add(part2, TIME_BETWEEN_SOUNDS).Add(part3, TIME_BETWEEN_SOUNDS).Add(part4, TIME_BETWEEN_SOUNDS).Add(part5, TIME_BETWEEN_SOUNDS).Add(part6, TIME_BETWEEN_SOUNDS);
			audioSeq.Play();
			state = EState.finding;

			return audioSeq.GetLength();
		}

		public override float E1()
		{
			DebugSystem.Log("E1");
			return 0;
		}

		public override float B1()
		{
			DebugSystem.Log("B1");
			appearJai();
			return 0;
		}

		public override float B2()
		{
			DebugSystem.Log("B2");
			return 0;
		}

		public override float CU1(int timesWrong)
		{
			DebugSystem.Log("CU1");
			var au = _gameVoices.cheerUpVoice().Play();
			// Each returned duration adds TIME_BETWEEN_SOUNDS as a pause after the voice.
			return  au.GetLength() + TIME_BETWEEN_SOUNDS;
		}

		public override float CO1(int timesRight)
		{
			DebugSystem.Log("CO1");
			state = EState.success;
			// Read before correct2 is started, so the success voice uses the animal just found,
			// not the next one.
			var au = _gameVoices.successVoice(timesRight, getCurrentAnimalType).Play();
			float duration = au.GetLength() + TIME_BETWEEN_SOUNDS;
			// The returned duration covers only the voice plus 0.3 s, not the coroutine's 8 s of
			// waiting.
			StartCoroutine(correct2());

			return duration;
		}

		public override float FA1(int timesWrong)
		{
			DebugSystem.Log("FA1 " + timesWrong);
			var audio = _gameVoices.incorrectVoice().Play();
			return audio.GetLength() + TIME_BETWEEN_SOUNDS;
		}

		public string getObjective()
		{
			string[] objectives;
			switch(numWorld)
			{
				case 0:
					// Eight words, one for each place from 1 to 8.
					objectives = new string[] {"Behind", "Under", "At", "Among", "At", "Behind", "Among", "Over"};
					break;
				case 1:
					objectives = new string[] {"Under", "Next_To", "Next_To", "Between", "Between", "On", "At", "At"};
					break;
				case 2:
					objectives = new string[] {"Inside", "Among", "Next_To", "Among", "Up", "Between", "Next_To", "Between"};
					break;
				case 3:
					objectives = new string[] {"Inside", "On", "On", "Behind", "Behind", "Up", "Over", "Inside"};
					break;
				default:
					// Any world other than 1 to 3 uses the same words as world 0.
					objectives = new string[] {"Behind", "Under", "At", "Among", "At", "Behind", "Among", "Over"};
					break;
			}
			
			// Hide positions start at 1, e.g. in world 1 an animal hidden at place 4 gives index
			// 3, "Between".
			return objectives[getCurrentAnimal._hidePosition - 1];
		}



		void Update()
		{
			// Checked every frame, but the flag is cleared after one ask, so this asks only once.
			if (_needPlayIntroVoice && DestroyWhenFinish.soundsActive <= 0)
			{
				askAnimal();
				_needPlayIntroVoice = false;
			}
		}
    }
}
