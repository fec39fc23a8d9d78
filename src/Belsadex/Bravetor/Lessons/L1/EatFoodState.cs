/*
 * Runs a feeding lesson in which a random food type and one of three animals are chosen as the
 * target, and the player drags food pieces to the animals' mouths. ElementMover sends takeElement
 * and dropElement to the components of its own GameObject, and a dropped piece is judged by
 * tryEat, which sends "Correct" or "Incorrect" to the game manager. The inherited feedback
 * overrides (CO1, FA1, CU1) then animate the animal and play voice clips. CO1 removes the eaten
 * piece and either schedules the next objective or finishes the lesson when no food is left.
 * initState must run first, since it fills foodList, which generateFoodTarget searches, and finds
 * the MarkerManager used by UpdateMarker.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Belsadex.Bravetor.Lessons.BP;
using Belsadex.Bravetor.Core.Audio;

namespace Belsadex.Bravetor.Lessons.L1 {
	public class EatFoodState : GameController{

		/// <summary>
		/// Gap in seconds placed before the bell and before the food word in each spoken request,
		/// and added to the length of single voice clips when reporting durations.
		/// </summary>
		const float TIME_BETWEEN_SOUNDS = 0.3f;

		public List<Food> foodList;

		private BP1Controller pc;
		private Food _currentFood;
		private bool _incorrectAnimal;
		private MarkerManager _marker;
		private PinataAnimal _currentAnimal;
		private Character targetAnimalType;
		private Dictionary<Character, PinataAnimal> dicAnimalTypeAnimal;
		/// <summary>
		/// Pool of characters that can still be picked as the target: generateFoodTarget removes
		/// each pick and refills the pool once it is empty.
		/// </summary>
		private List<Character> charactersSelected = new List<Character>(){ Character.Billy, Character.Cowy, Character.Lisa };

		public EGame2Figure targetFood {
			get;  
			set;
		}

		public bool allowEat{
			get;  
			set;
		}

		/// <summary>
		/// Throws KeyNotFoundException if targetAnimalType is not one of the three keys filled in
		/// Awake.
		/// </summary>
		private PinataAnimal targetAnimal{
			get{
				return dicAnimalTypeAnimal[targetAnimalType];
			}
		}

		void Awake () {
			pc = GetComponent<BP1Controller>();
			// Needs a BP1Controller on the same GameObject, since its three animals become the
			// values looked up by targetAnimal.
			dicAnimalTypeAnimal = new Dictionary<Character, PinataAnimal>(){ 
				{Character.Lisa, pc.lisa}, 
				{Character.Cowy, pc.cowy}, 
				{Character.Billy, pc.billy}
			};
			// One objective per food piece: each piece eaten ends one.
			Register(GetComponentsInChildren<Food>(true).Length);
		}
		
		public void Exit() {
			if (_gameManager != null) {
				_gameManager.Exit();
			}
		}

		
		public void initState() {
			_gameManager.SendMessage("StartLesson");
			allowEat = true;
			foodList = GetComponentsInChildren<Food>().ToList();
			_marker = FindObjectOfType<MarkerManager>();
			newObjective();
		}

		/// <summary>
		/// Checks the animals in the order Cowy, Lisa, Billy and stops at the first whose mouth is
		/// within 1.1 world units of the food. _currentAnimal is set before the distance test, so
		/// after a drop near no mouth it is left as Billy, no message is sent and false is
		/// returned. A near animal that is not the target sets _incorrectAnimal to true, while the
		/// target animal given the wrong food type sets it to false; both send "Incorrect". Only
		/// the target animal given the target food returns true.
		/// </summary>
		public bool tryEat(Food food){
			if(!allowEat){
				return false;
			}

			_currentFood = food;
			bool eated = false;
			for(int i = 0; i < 3; i++){
				PinataAnimal animal = (i == 0)? pc.cowy:((i == 1)? pc.lisa: pc.billy);
				Transform animalMouthTransform = animal.mouthTransform;
				_currentAnimal = animal;

				float distance = Vector2.Distance(animalMouthTransform.position, food.transform.position);
				if(distance > 1.1f){
					continue;
				}

				if(animal != targetAnimal){
					_incorrectAnimal = true;
					_gameManager.SendMessage("Incorrect");
					break;
				}
				else{
					if(food.type != targetFood){
						_incorrectAnimal = false;
						_gameManager.SendMessage("Incorrect");
						break;
					}
				}
				eated = true;
				_gameManager.SendMessage("Correct");
				break;
			}

			return eated;
		}

		/// <summary>
		/// Random.Range with int bounds excludes the maximum, so each try yields 0 to 3 cast to
		/// EGame2Figure. The loop ends only when some remaining piece has that type, so foodList
		/// must hold such a piece.
		/// </summary>
		public void generateFoodTarget()
		{
			do {
				targetFood = (EGame2Figure)UnityEngine.Random.Range(0, 4);
			} while (!foodList.Exists(x=>x.type == targetFood));

			if(charactersSelected.Count == 0){
				charactersSelected = new List<Character>(){ Character.Billy, Character.Cowy, Character.Lisa };
			}
			
			Character randomCharacter = LessonCharacters.GetRandomCharacter(charactersSelected);
			charactersSelected.Remove(randomCharacter);
			targetAnimalType = randomCharacter;
		}

		/// <summary>
		/// The target animal gets ready to eat as soon as a piece of the target type is picked up,
		/// wherever that piece is.
		/// </summary>
		public void foodTaken(EGame2Figure foodType){
			if(!allowEat){
				return;
			}

			if(targetFood != foodType){
				return;
			}
			
			targetAnimal.prepareEat();
		}	

		/// <summary>
		/// Called after a failed eat; the target animal goes back to idle unless it is in its shake
		/// phase.
		/// </summary>
		public void foodDrop(EGame2Figure foodType){
			if(!allowEat){
				return;
			}
			
			if(targetFood != foodType){
				return;
			}
			
			targetAnimal.dropHerFood();
		}

		/// <summary>
		/// Does nothing when one piece or none remains. Otherwise it places the first target-type
		/// piece on the target animal's mouth and runs tryEat. This counts as eaten unless an
		/// animal earlier in tryEat's order also has its mouth within 1.1 units, or eating is
		/// turned off.
		/// </summary>
		public void forceEatCurrentFood(){
			if(foodList == null || foodList.Count <= 1){
				return;
			}

			Food food = foodList.Find(x => (x.type == targetFood));
			food.transform.position = targetAnimal.mouthTransform.position;
			tryEat(food);
		}
			
		/// <summary>
		/// Turns eating back on, which CO1 turned off while its voice clip plays. It then sends
		/// StartObjective with the word for the new food from LessonObjectiveWords.
		/// </summary>
		public void newObjective() {
			generateFoodTarget();

			allowEat = true;
			if (gameObject.GetComponent<ElementMover>()) {
				gameObject.GetComponent<ElementMover>().checkTakeElements();
			}
			if(targetFood != EGame2Figure.nothing)
				_gameManager.SendMessage("StartObjective", LessonObjectiveWords.words_L1[targetFood]);
		}



		/// <summary>
		/// A release that is not eaten sends the target animal back to idle.
		/// </summary>
		void dropElement(GameObject element){
			bool eated = tryEat(element.GetComponent<Food>());
			if (!eated) {
				foodDrop(element.GetComponent<Food>().type);
			}
		}

		void takeElement(GameObject element){
			foodTaken(element.GetComponent<Food>().type);
		}

		/// <summary>
		/// Rewards the marker element whose GameObject name equals the name of targetFood's enum
		/// value. When final is true, it also shows the final marker.
		/// </summary>
		void UpdateMarker(bool final)
		{
			for (int i = 0; i < _marker.elements.Count; i++) {
				if(_marker.elements[i].gameObject.name == targetFood.ToString()) {
					_marker.RewardEarned(i, !final, 0.5f);
					if(final) {
						_marker.ShowMarkerFinal();
					}
					break;
				}
            }
		}

		/// <summary>
		/// Builds the voice path "G{G}/{id}" with Cowy = 1, Lisa = 2 and Billy = 3. For example, G
		/// = 2 with Lisa targeted gives "G2/2"; any other character keeps id 1.
		/// </summary>
		AudioSetup wantPart1(int G) {
			int characterId = 1;
			switch(targetAnimalType){
				case Character.Cowy:
					characterId = 1;
					break;
				case Character.Lisa:
					characterId = 2;
					break;
				case Character.Billy:
					characterId = 3;
					break;
			}
			return AudioEngine.Voice("G"+G+"/"+characterId).SetFormat(AudioFormat.mp3);
		}

		/// <summary>
		/// Returns null for a food type outside the four cases.
		/// </summary>
		AudioSetup wantPart2G1() {
			AudioSetup res = null;
			switch(targetFood){
				case EGame2Figure.circle:
					res = AudioEngine.Voice("Topics/Circle");
					break;
				case EGame2Figure.square:
					res = AudioEngine.Voice("Topics/Square");
					break;
				case EGame2Figure.triangle:
					res = AudioEngine.Voice("Topics/Triangle");
					break;
				case EGame2Figure.heart:
					res = AudioEngine.Voice("Topics/Heart");
					break;
			}
			return res;
		}

		AudioSetup wantPart2G2G3() {
			AudioSetup res = null;
			switch(targetFood){
				case EGame2Figure.circle:
					res = AudioEngine.Voice("Topics/Candy");
					break;
				case EGame2Figure.square:
					res = AudioEngine.Voice("Topics/Cake");
					break;
				case EGame2Figure.triangle:
					res = AudioEngine.Voice("Topics/Sandwich");
					break;
				case EGame2Figure.heart:
					res = AudioEngine.Voice("Topics/Lollipop");
					break;
			}
			return res;
		}

		public AudioSetup playBell() {
			return AudioEngine.Sound ("Ting").SetFromBundle(false);
		}

		// INTERFACE 
		
		public override void ExitGame () {
			pc.ExitGame();	
		}
		
		
		// SPEECH

		public override float G1 () {
			AudioSequence sequence = AudioEngine.VoiceSequence("G1");

			AudioSetup part1 = wantPart1(1);
			AudioSetup bell = playBell();
			AudioSetup part2 = wantPart2G1();

			// The request line is played first, then the bell and then the food name, the last two
			// each added with the TIME_BETWEEN_SOUNDS offset. The sequence length is returned as
			// the duration of the prompt.
			sequence.Add(part1, 0f).Add(bell, TIME_BETWEEN_SOUNDS).Add(part2, TIME_BETWEEN_SOUNDS);
			sequence.Play();
			return sequence.GetLength(false);
		}
		public override float G2 () {
			AudioSequence sequence = AudioEngine.VoiceSequence("G2");

			AudioSetup part1 = wantPart1(2);
			AudioSetup bell = playBell();
			AudioSetup part2 = wantPart2G2G3();

			sequence.Add(part1, 0f).Add(bell, TIME_BETWEEN_SOUNDS).Add(part2, TIME_BETWEEN_SOUNDS);
			sequence.Play();
			return sequence.GetLength(false);
		}
		public override float G3 () {
			float duration = 0;
			// With no target food, only the target animal's own clip plays, and its length plus
			// 0.3 s is returned.
			if(targetFood == EGame2Figure.nothing){
				switch(targetAnimalType){
					case Character.Cowy:
						duration = AudioEngine.Voice("G3/54").Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
						break;
					case Character.Lisa:
						duration = AudioEngine.Voice("G3/49").Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
						break;

					case Character.Billy:
						duration = AudioEngine.Voice("G3/52").Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
						break;
				}
			}
			else{
				AudioSequence sequence = AudioEngine.VoiceSequence("G3");

				AudioSetup part1 = wantPart1(3);
				AudioSetup bell = playBell();
				AudioSetup part2 = wantPart2G2G3();

				sequence.Add(part1, 0f).Add(bell, TIME_BETWEEN_SOUNDS).Add(part2, TIME_BETWEEN_SOUNDS);
				sequence.Play();
				duration = sequence.GetLength(false); 
			}
			return duration;
		}

		// FEEDBACKS	

		public override float E1 () {
			// Shakes every remaining piece of the target type as a hint.
			for(int i = 0; i < foodList.Count; i++){
				if(foodList[i].type == targetFood){
					foodList[i].Shake();
				}
			}

			return 0f;
		}

		/// <summary>
		/// Shows, in the target animal's "Bubble" child, the sprite of the first remaining piece of
		/// the target type.
		/// </summary>
		public override float B1 () {
			HintBubble bubble = null;
			foreach(KeyValuePair<Character, PinataAnimal> c in dicAnimalTypeAnimal){
				if(c.Value == targetAnimal){
					bubble = c.Value.transform.FindChild("Bubble").GetComponent<HintBubble>();
					break;
				}
			}

			for(int i = 0; i < foodList.Count; i++){
				if(foodList[i].type == targetFood){
					bubble.SetSprite(foodList[i].gameObject.GetComponent<SpriteRenderer>().sprite, "SkyBalloon");
					bubble.enabled = true;
					break;
				}
			}
			
			return 0f;
		}

		public override float B2 () {
			return 0f;
		}

		/// <summary>
		/// Shakes the animal last set by tryEat and returns the clip length plus 0.3 s as the
		/// feedback duration.
		/// </summary>
		public override float CU1 (int timesWrong) {
			if (_incorrectAnimal) {
				_currentAnimal.shake();
				return AudioEngine.Voice("FA1/1").Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
			}
			
			_currentAnimal.shake();
			return AudioEngine.Voice("FA1/1").Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
		}

		/// <summary>
		/// The piece moves into the mouth over 0.5 s while the animal's eating phase starts after
		/// the same delay. The piece is removed from foodList before the emptiness check, so eating
		/// the last piece finishes the lesson.
		/// </summary>
		public override float CO1 (int timesRight) {
			float delay = 0.5f;
			_currentFood.startDisappear(_currentAnimal.mouthTransform.position, delay);
			_currentAnimal.eat(delay);
			foodList.Remove(_currentFood);
			_gameManager.SendMessage("FinishObjective");
			// A random value of 0 or 1 picks "Yummy" or "Delicious".
			float duration_audio =  (AudioEngine.Voice("CO1/" + ((UnityEngine.Random.Range(0, 2) % 2 == 0)? "Yummy":"Delicious")).Play(false).GetLength() + TIME_BETWEEN_SOUNDS);

			if(foodList == null || foodList.Count == 0){
				_gameManager.SendMessage("FinishLesson");
				targetAnimal.eatsLastFood();
				UpdateMarker(true);
			}
			else{
				// When no piece of the type just eaten remains, that type's marker is rewarded.
				bool alteastOne = false;
				for(int i = 0; i < foodList.Count; i++){
					if(foodList[i].type == targetFood){
						alteastOne = true;
						break;
					}
				}
				if(alteastOne == false){
					UpdateMarker(false);
				}
				// Eating stays off until newObjective runs after the voice clip, so drops made
				// while the clip plays are ignored by tryEat.
				allowEat = false;
				StartCoroutine(Common.functionWithDelay(newObjective, duration_audio));
			}

			return 0.0f;
		}

		public override float FA1 (int timesWrong) {
			if (_incorrectAnimal) {
				_currentAnimal.shake();
				return AudioEngine.Voice("FA1/1").Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
			}
			
			_currentAnimal.shake();
			return AudioEngine.Voice("FA1/1").Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
		}

	}
}
