	/*
	 * Runs a shop round. A random character slides in, and NextObjective picks a food and a count
	 * from 1 to 4 and announces them by voice. FoodBehaviour drops fill the basket until TimeToPay
	 * spawns money and opens the register. The PayDone coroutine clears the basket and sends the
	 * character off. It then brings the next character, or finishes once no food types remain.
	 * State such as typeOfFood, numberOfWantedFood and basketPositionIndex is shared with
	 * FoodBehaviour through the static instance.
	 */
	using UnityEngine.UI;
	using UnityEngine;
	using Belsadex.Bravetor.Activities.Games;
	using System.Collections;
	using System.Collections.Generic;
	using DG.Tweening;
	using FTRuntime;
	using System;
	using Belsadex.Bravetor.Core.Audio;

	public class FoodController : ObjectiveController<FoodElement> {
		/// <summary>
		/// This static field is separate from the base class's protected Instance; GetInstance
		/// returns this one.
		/// </summary>
		static FoodController Instance;

		[Header ("Text")]
		public Text numberToShow;
		public Text priceText;

		[Header ("GameObject")]
		public GameObject basket;
		public GameObject money;
		public GameObject cashier;
		public GameObject openCashier;
		public GameObject blocker;
		public GameObject awning;

		[Header ("Transform")]
		public Transform[] basketPositions;
		public Transform baskedFoodParent;
		public Transform cashierTransform;
		public Transform canvas;
		public Transform foodContainer;

		
		[Header ("Characters")]
		public List <Character> characters = new List<Character>();
		[System.Serializable]
		public class Character {
			public string name;
			public GameObject characterPrefab;
		}

		[HideInInspector]
		public string typeOfFood;
		[HideInInspector]
		public int numberOfWantedFood;
		[HideInInspector]
		public int basketPositionIndex;
	
		
		[HideInInspector]
		public List<GameObject> foodThatIsInBasket = new List<GameObject>();
		
		string m_characterNameInstance;
		GameObject m_characterPrefabInstance;
		GameObject m_moneyInstance;

		List <FoodElement> m_food = new List <FoodElement>();

		protected virtual void Awake () {
			SetInstance ();

			AudioEngine.instance.defaultFromBundle = false;
			IddleSound().Play(false);
		}

		private void SetInstance () {
    		// The first controller wins, and a later one removes only its own component, not its
    		// GameObject.
    		if (Instance == null) {
        		Instance = this;
    		} else {
        		Destroy (this);
    		}
		}

		public static FoodController GetInstance () {
			return Instance;
		}

		public void TimeToPay () {
			// Searching from the end removes at most one entry whose name matches. The chosen food
			// is the last element after SetData's shuffle.
			for (int i = m_food.Count -1; i >= 0; i--) {
				if (m_food[i].name.ToLower() == typeOfFood) {
				
					m_food.RemoveAt(i);
					break;
				}
			}
			// Clearing typeOfFood makes every later drop fail the name check, so items return
			// until the next objective.
			typeOfFood = null;
			m_moneyInstance = Instantiate (money);
			m_moneyInstance.transform.SetParent (canvas);
			m_moneyInstance.transform.localPosition = new Vector3(260,-333f,0f);
			m_moneyInstance.transform.localScale = Vector3.one;
			
			CashierSound().Play(false);
			openCashier.SetActive(true);
			
			
		}

		public IEnumerator PayDone () {
			blocker.SetActive(true);
			yield return new WaitForSeconds(2f);
			
			FoodAnimation();
			
			// The character leaves by moving to x = -20 over 6 seconds. When the move starts, the
			// money, register and price are cleared and the input blocker is lowered.
			m_characterPrefabInstance.transform.DOMoveX(-20f, 6f).SetEase(Ease.InCirc)
			.OnStart (() => {
				PlayWantedAnimation("SURPRISE 01", SwfClipController.LoopModes.Loop);
				Destroy(m_moneyInstance);
				blocker.SetActive(false);
				openCashier.SetActive(false);
				HidePrice();
			})
			.OnComplete (() => {
				Destroy(m_characterPrefabInstance);
				
				// m_food is the same list object as ObjectiveElements, so each TimeToPay removal
				// shrinks both. The game ends when every food type has been served.
				if (m_food.Count == 0) {
					awning.transform.DOLocalMoveY(80,2f);
					FinishGame();
				} else {
					InstantiateNewCharacter();
				}
			});
		}

		void FoodAnimation() {
			for (int i = 0; i < foodThatIsInBasket.Count; i++) {
				// Each item starts 0.5 seconds after the previous one. With 3 items, they finish
				// shrinking to the world origin at 1.5, 2.0 and 2.5 seconds.
				foodThatIsInBasket[i].transform.DOMove(Vector3.zero, 1.5f).SetDelay(i*0.5f);
				foodThatIsInBasket[i].transform.DOScale(Vector3.zero, 1.5f).SetDelay(i*0.5f);
				}
		}
		
		protected virtual void Start () {
			base.Start ();
			// This assigns a reference, not a copy.
			m_food = ObjectiveElements;
			InstantiateNewCharacter();
		}

     	public virtual void NextObjective() {
		
			base.NextObjective ();

			SetData();

			AudioSequence sequence = AudioEngine.VoiceSequence("initialAudio");
			sequence
				.Add(CharacterVoice(), 2f)
				.Add(NumberVoice(), 1f)
				.Add(FoodVoice(), 0f);

			sequence.Play();

			// The DOTween call below only counts timeToWait down to zero. Its completion enables
			// the basket's raycasts after the spoken request's length, so drops can't land before
			// it ends.
			float timeToWait = sequence.GetLength(true);

			DOTween.To (() => timeToWait, x => timeToWait = x, 0, timeToWait)
			.OnComplete (()=> {
				basket.GetComponent<Image>().raycastTarget = true;
			});
			
		}

		protected virtual void FinishGame() {
			base.FinishGame ();
			AudioEngine.StopAllSounds();
		}

		void SetData() {
			// The integer Range excludes its maximum, so the count is 1 to 4.
			numberOfWantedFood = UnityEngine.Random.Range (1, 5);
			m_food.Shuffle();
			// The pick is lowercased because FoodBehaviour and TimeToPay compare lowercased names
			// against it.
			typeOfFood = m_food[m_food.Count-1].name.ToLower();
			
			basketPositionIndex = 0;

			foodThatIsInBasket.Clear();
			
		}

		public void DrawNumber() {
			// The label shows the items placed so far. Because the count drops on every call,
			// including the one on arrival, numberOfWantedFood reaches 0 one drop before the last.
			numberToShow.text = basketPositionIndex.ToString();
			numberOfWantedFood -= 1;
		}

		public void DeleteNumber () {
			numberToShow.text = "0";
		}

		public void ShowPrice() {
			// This gives 1 to 17. The same text goes to the label and its first child.
			int r = UnityEngine.Random.Range(1, 18);
			
			string price = r + "$";
			priceText.text = price;
			priceText.transform.GetChild(0).GetComponent<Text>().text = price;

			priceText.enabled = true;
			priceText.transform.GetChild(0).GetComponent<Text>().enabled = true;
		}

		public void HidePrice() {
			priceText.enabled = false;
			priceText.transform.GetChild(0).GetComponent<Text>().enabled = false;
		}

		public void InstantiateNewCharacter () {
			// The chosen character is removed, so each one appears at most once per game. The list
			// must still hold at least one character.
			characters.Shuffle();
			Character character = characters[0];

			m_characterNameInstance = character.name;
			m_characterPrefabInstance = Instantiate (character.characterPrefab);
			characters.Remove(character);
			m_characterPrefabInstance.transform.SetParent (canvas);
			m_characterPrefabInstance.transform.localScale = new Vector3(36,36,36);
			m_characterPrefabInstance.transform.localPosition = new Vector3(-207f,986f,0f);
			
			DeleteNumber();

			
			// After a 2-second delay, the character floats to x = -8.5 over 4 seconds. Then
			// NextObjective sets and announces the count, and DrawNumber shows 0 and lowers the
			// count. This order is why the request voice speaks the full count.
			m_characterPrefabInstance.transform.DOMoveX(-8.5f, 4f).SetDelay(2f).OnPlay(()=> {
				PlayWantedAnimation("FLOATING 01", SwfClipController.LoopModes.Loop);
			}).OnComplete (()=> {
				NextObjective();
				DrawNumber();
			});
		}

		public void PlayWantedAnimation(string nameOfAnimation, SwfClipController.LoopModes newLoopMode, Action callback = null) {
			m_characterPrefabInstance.GetComponent<SwfClipController>().Play(nameOfAnimation);
			m_characterPrefabInstance.GetComponent<SwfClipController>().loopMode = newLoopMode;

			// onStop is declared first so the lambda can unsubscribe itself. This makes each
			// handler run its callback on the first stop event and then detach.
			Action<SwfClipController> onStop = null;

			onStop = (clip) =>
			{
				if (callback != null)
					callback();

				m_characterPrefabInstance.GetComponent<SwfClipController>().OnStopPlayingEvent -= onStop;
			};
		
			m_characterPrefabInstance.GetComponent<SwfClipController>().OnStopPlayingEvent += onStop;
			
		}

		#region Audio

		public AudioSetup IddleSound () {
			return AudioEngine.Sound ("IddleMusic", "0", "mp3").Loop(true);
		}

		public AudioSetup DropMoneySound () {
			return AudioEngine.Sound ("DropMoney", "1", "mp3");
		}

		public AudioSetup DropBasketSound () {
			return AudioEngine.Sound ("DropBasket", "1", "mp3");
		}

		public AudioSetup CashierSound () {
			
			return AudioEngine.Sound ("Cashier", "1", "mp3");
		}

		public AudioSetup CharacterVoice () {
			
			// The voice path is built when this method is called, from the character name stored
			// by InstantiateNewCharacter.
			return AudioEngine.Voice ("Characters/" + m_characterNameInstance + "_wants", "2", "mp3");
		}

		public AudioSetup NumberVoice () {
			// This reads numberOfWantedFood at call time, before DrawNumber lowers it.
			return AudioEngine.Voice ("Numbers/" + numberOfWantedFood, "2", "mp3");
		}

		public AudioSetup FoodCountVoice () {
			return AudioEngine.Voice ("Numbers/" + basketPositionIndex, "3", "mp3");
		}

		public AudioSetup FoodVoice () {
			// Exactly one item uses the singular clip; every other count uses the plural clip.
			if (numberOfWantedFood == 1) {
				return AudioEngine.Voice ("Food/Singular/" + typeOfFood, "2", "mp3");
			} else {
				return AudioEngine.Voice ("Food/Plural/" + typeOfFood, "2", "mp3");
			}
		}

		#endregion
	}
