/*
 * Runs one lesson scene as a small state machine. Awake frames the orthographic camera and fetches
 * the BreakPinataState and EatFoodState components from the same object, and Start begins the
 * pinata phase. BreakPinataState starts the showAnimals coroutine after the pinata breaks; that
 * coroutine reveals the three animals and then hands control to the eat-food state.
 * allHappyAndFinish plays music and presses back after five seconds. The static instance is set in
 * Awake and cleared in OnDestroy.
 */
#undef DEBUG_NORMAL

using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Belsadex.Bravetor;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Lessons.L1;


namespace Belsadex.Bravetor.Lessons.L1 {
	public class BP1Controller : MonoBehaviour {

		public PinataAnimal cowy;
		public PinataAnimal billy;
		public PinataAnimal lisa;

		private enum EState
		{
			eNone,
			eBreakPinata,
			eEatFood,
		}
		
		private EState state;
		
		//STATES
		private BreakPinataState breakPinataState;
		private EatFoodState eatFoodState;
		
		public static BP1Controller instance;
		
		// Use this for initialization
		void Awake()
		{
     
			instance = this;
			
			adjustCamera();
			
			breakPinataState = this.GetComponent<BreakPinataState>();
			eatFoodState = this.GetComponent<EatFoodState>();
		}


		void Start()
		{
			breakPinataState.initState();
			state = EState.eBreakPinata;

            AudioEngine.Sound("General/environment", "environment", string.Empty).Play(false);
        }
			
		
		// Update is called once per fram
		void Update ()
		{
			// Only eBreakPinata gets per-frame updates; in eNone and eEatFood nothing is forwarded
			// from here.
			switch (state)
			{
			case EState.eBreakPinata:
				breakPinataState.updateState();
				break;
			}
		}
		
		
		
		//private
		private void adjustCamera()
		{
			float height = 10.0f;
			
			// At 16:9 (about 1.778), height = 40/3/1.778 = 7.5, so orthographicSize is 3.75, top
			// is 2.5 and y is -0.375. At 4:3 or narrower, height stays 10, size is 5 and y is 0.
			if (Common.ASPECT_RATIO>4.0f/3.0f)
			{
				height = 40.0f/3.0f/Common.ASPECT_RATIO;
			}
			
			Camera.main.orthographicSize = height/2.0f;
			
			float top = 10.0f-height;
			
			Vector3 position = Vector3.zero;
			position.y = top*-0.15f;
			this.transform.position = position;
		}
		
		public void clickBackButton()
		{
			eatFoodState.BackPressed();
		}
		
		public void ExitGame()
		{

            AudioEngine.Sound("General/BACK", string.Empty, string.Empty).Play(false);
            eatFoodState.Exit();

            AppController.GetInstance().ExitGame (true);
		}

		public IEnumerator showAnimals(){
            cowy.gameObject.SetActive(true);
            billy.gameObject.SetActive(true);
            lisa.gameObject.SetActive(true);
			// Setting eNone stops Update from calling updateState while the animals appear.
			state = EState.eNone;
			yield return new WaitForSeconds(1f);
			cowy.show();
			yield return new WaitForSeconds(1f);

			AudioEngine.Voice("Other/Sweets", string.Empty, string.Empty).Play(false);

			billy.show();
			yield return new WaitForSeconds(1f);
			lisa.show();
			yield return new WaitForSeconds(5f);
			// The eat-food phase starts about 1+1+1+5 = 8 seconds after the animals are activated.
			finishAppearAnimals();
		}

		private void finishAppearAnimals(){
			state = EState.eEatFood;
			eatFoodState.initState();
		}

		public IEnumerator allHappyAndFinish(){

			AudioEngine.Sound("General/SONG", "Music", string.Empty).SetFormat(AudioFormat.mp3).Play(false);

			cowy.animator.SetTrigger("happy");
			billy.animator.SetTrigger("happy");
			lisa.animator.SetTrigger("happy");
			yield return new WaitForSeconds(5f);
			clickBackButton();
		}

		private void OnDestroy()
		{
			instance = null;
		}
	}
}
