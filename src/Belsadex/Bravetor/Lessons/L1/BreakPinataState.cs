/*
 * Runs the pinata phase of the lesson. initState picks one of seven figure layouts, loads its
 * sprite, chooses one of that layout's three figures as the target and loads a matching particle
 * material. updateState, called every frame by BP1Controller, counts whole-second ticks to time
 * the spoken figure prompt and a rope sound. The top, left and right button handlers look up the
 * figure at that position, and only the target breaks the pinata. Breaking it scatters the child
 * bodies and starts BP1Controller.showAnimals. initState must run before updateState because it
 * sets _time and pc.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belsadex.Bravetor;
using Belsadex.Bravetor.Model;
using Belsadex.Bravetor.Core.Audio;
using Belsadex.Bravetor.Lessons.BP;

namespace Belsadex.Bravetor.Lessons.L1 {
	public class BreakPinataState : MonoBehaviour {

		/// <summary>
		/// Tick at which the first figure prompt plays; after it, the prompt repeats every 5 ticks.
		/// </summary>
		private const float TIME_FIRST_ASK = 6f;
		/// <summary>
		/// Must equal the number of pinataFigures entries, because Random.Range(0, NUM_PINATAS)
		/// yields keys 0..6 for that lookup.
		/// </summary>
		private const int NUM_PINATAS = 7;
		/// <summary>
		/// The rope sound plays on every tick divisible by 3 (3, 6, 9, ...).
		/// </summary>
		private const int TIME_ROPE_SOUND = 3;
		private const float TIME_BETWEEN_SOUNDS = 0.3f;

		public GameObject pinata;
		public ParticleSystem particle;
		public GameObject objects;

		private int pinataType;
		private EGame2Figure _currentTouchedFigure;


		private enum EPos
		{
			top,
			left,
			right
		}

		
		private BP1Controller pc;
		private int numSecond;
		private float _time;
		
		/// <summary>
		/// The three figures in each layout are distinct, so whichever one becomes the target
		/// always matches exactly one button.
		/// </summary>
		private static Dictionary<int, Dictionary<EPos, EGame2Figure>> pinataFigures = new Dictionary<int, Dictionary<EPos, EGame2Figure>>
		{
			{ 0, new Dictionary<EPos, EGame2Figure> { {EPos.top, EGame2Figure.triangle}, {EPos.left, EGame2Figure.square}, {EPos.right, EGame2Figure.circle} }},
			{ 1, new Dictionary<EPos, EGame2Figure> { {EPos.top, EGame2Figure.square}, {EPos.left, EGame2Figure.heart}, {EPos.right, EGame2Figure.circle} }},
			{ 2, new Dictionary<EPos, EGame2Figure> { {EPos.top, EGame2Figure.circle}, {EPos.left, EGame2Figure.square}, {EPos.right, EGame2Figure.triangle} }},
			{ 3, new Dictionary<EPos, EGame2Figure> { {EPos.top, EGame2Figure.heart}, {EPos.left, EGame2Figure.square}, {EPos.right, EGame2Figure.circle} }},
			{ 4, new Dictionary<EPos, EGame2Figure> { {EPos.top, EGame2Figure.circle}, {EPos.left, EGame2Figure.heart}, {EPos.right, EGame2Figure.square} }},
			{ 5, new Dictionary<EPos, EGame2Figure> { {EPos.top, EGame2Figure.triangle}, {EPos.left, EGame2Figure.circle}, {EPos.right, EGame2Figure.heart} }},
			{ 6, new Dictionary<EPos, EGame2Figure> { {EPos.top, EGame2Figure.square}, {EPos.left, EGame2Figure.circle}, {EPos.right, EGame2Figure.heart} }}
		};
		
		
		public void initState() {
			pc = this.GetComponent<BP1Controller>();
			pinataType = UnityEngine.Random.Range(0, NUM_PINATAS);
			pinata.GetComponentInChildren<SpriteRenderer>().sprite = ResourcesMgr.instance.LoadFromBundle<Sprite>("Assets/Graphics/Sprites/Game/Pinatas/" + pinataType +".png", Bundle.Type.other);
			// Casting 0, 1 or 2 selects top, left or right, following the EPos declaration order.
			_currentTouchedFigure = pinataFigures[pinataType][(EPos)UnityEngine.Random.Range(0, 3)];
			// The material file is named after the enum value, so a heart target loads
			// "heartParticle.mat".
			particle.GetComponent<Renderer>().material = ResourcesMgr.instance.LoadFromBundle<Material>("Assets/Graphics/Materials/" + _currentTouchedFigure + "Particle.mat", Bundle.Type.other);
            AudioEngine.Voice("Other/SwingPinata", string.Empty, string.Empty).Play(false);
            // Starting at -1 delays the first tick by about a second; tick n then fires roughly n
            // seconds after initState.
            _time = -1f;
		}

        Dictionary<EGame2Figure, string> touchPinataClipString = new Dictionary<EGame2Figure, string>() {
            { EGame2Figure.heart, "TouchPinata1" },
            { EGame2Figure.square, "TouchPinata2" },
            { EGame2Figure.triangle, "TouchPinata3" },
            { EGame2Figure.circle, "TouchPinata4" }
        };

        public void updateState() {
			
			_time += Time.deltaTime;
			
			// Each call advances at most one tick, so after a long frame the counter catches up
			// over the following frames.
			if (_time < numSecond)
				return;
			
			numSecond++;
			
			// With TIME_FIRST_ASK = 6, the prompt plays at ticks 6, 11, 16, and so on, since (11 -
			// 6) % 5 == 0.
			if (numSecond <= TIME_FIRST_ASK) {
				if (numSecond == TIME_FIRST_ASK)
                    StartCoroutine(PlayFigureVoice());
            } else {
				if ((numSecond - TIME_FIRST_ASK) % 5 == 0)
                    StartCoroutine(PlayFigureVoice());
			}
			
			
			if (numSecond%TIME_ROPE_SOUND == 0)
                AudioEngine.Sound("Game/ROPE", string.Empty, string.Empty).Play(false);
		}

        private IEnumerator PlayFigureVoice() {
            // The clip name comes from the target figure, and the coroutine lasts the clip length
            // plus 0.3 seconds.
            float delay = AudioEngine.Voice("Other/" + touchPinataClipString[_currentTouchedFigure], string.Empty, string.Empty).Play(false).GetLength() + TIME_BETWEEN_SOUNDS;
            yield return new WaitForSeconds(delay);
        }
		
		
		private void DestroyPinata() {
			// Stops any prompt coroutine still running on this component before the pinata is
			// removed.
			StopAllCoroutines();
			Destroy(pinata);
			particle.Play();

			// The objects are re-parented and their rotation is reset before activation, so they
			// start level at this transform.
			objects.transform.parent = this.transform;
			objects.SetActive(true);
			objects.transform.eulerAngles = Vector3.zero;
			Rigidbody2D[] bodies = objects.GetComponentsInChildren<Rigidbody2D>();
			int quantity = bodies.Length;
			// With 4 bodies the spacing is π/2; each body flies at toAngle + k·π/2, where k comes
			// from Util.getNoRepeatRandomInt and the first call passes true.
			float fromAngle = 2 * Mathf.PI / quantity;
			// Random offset so the items don't always fly out at the same angles.
			float toAngle = UnityEngine.Random.Range(0.0f, fromAngle);
			//phisics

			for (int i = 0; i < bodies.Length; i++)
			{
				float angle = toAngle+fromAngle * Util.getNoRepeatRandomInt(bodies.Length, i==0);
				Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
				// The direction is a unit vector, so every body gets a force of magnitude 150.
				bodies[i].AddForce(direction * 150.0f);
			}
			
			this.GetComponent<PinataMover>().finish();
			this.GetComponent<ElementMover>().enabled = true;

            AudioEngine.Sound("Game/BROKENPINATA", string.Empty, string.Empty).Play(false);
            
			StartCoroutine(pc.showAnimals());
		}
		
		//INPUT
		private void pinataButtonLeft() {
			pressFigure(pinataFigures[pinataType][EPos.left]);
		}

		private void pinataButtonRight() {
			pressFigure(pinataFigures[pinataType][EPos.right]);
		}

		private void pinataButtonTop() {
			pressFigure(pinataFigures[pinataType][EPos.top]);
		}
		
		
		private void pressFigure(EGame2Figure figure) {
			// A wrong figure is simply ignored and has no penalty.
			if (figure == _currentTouchedFigure) {
				DestroyPinata();
			}
		}

		/// <summary>
		/// The setter changes the target without reloading the particle material.
		/// </summary>
		public EGame2Figure figureType
		{
			get { return (_currentTouchedFigure); }
			set { _currentTouchedFigure = value; }
		}
	}
}
