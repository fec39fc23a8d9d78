using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.Context
{
	/// <summary>
	/// The prepositions game's clips, built for the animal and place currently asked for.
	/// </summary>
	public class HAS2Voices : MonoBehaviour
	{
		private HAS2Controller _controller;

		void Awake()
		{
			_controller = GetComponent<HAS2Controller>();
		}

		public AudioSetup whereIs()
		{
			return AudioEngine.Voice("Other/WhereIs");
		}

		public AudioSetup animalName()
		{
			return AudioEngine.Voice("Topics/" + _controller.getCurrentAnimalType);
		}

		public AudioSetup askingVoiceG1Part1()
		{
			return AudioEngine.Voice("G1/HAS2");
		}

		public AudioSetup askingVoiceG2Part1()
		{
			return AudioEngine.Voice("G2/HAS2");
		}

		public AudioSetup askingVoiceG3Part1()
		{
			return AudioEngine.Voice("G3/HAS2");
		}

		/// <summary>
		/// The place's preposition, the word the objective asks for.
		/// </summary>
		public AudioSetup askingVoicePart2()
		{
			return AudioEngine.Voice("Topics/" + _controller.getObjective());
		}

		public AudioSetup askingVoiceG3Part3()
		{
			return AudioEngine.Voice("G3/HAS2_2");
		}

		public AudioSetup bell()
		{
			return AudioEngine.Sound("Ting").SetFromBundle(false);
		}

		public AudioSetup cheerUpVoice()
		{
			return AudioEngine.Voice("CU1/" + Random.Range(1, 3));
		}

		public AudioSetup incorrectVoice()
		{
			return AudioEngine.Voice("FA1/1");
		}

		/// <summary>
		/// Praise that turns with the count of right answers, then the found animal's name.
		/// </summary>
		public AudioSetup successVoice(int timesRight, EAnimalsHAS2 animal)
		{
			return AudioEngine.Voice("CO1/HAS2_" + animal + "_" + (1 + Mathf.Abs(timesRight) % 3));
		}
	}
}
