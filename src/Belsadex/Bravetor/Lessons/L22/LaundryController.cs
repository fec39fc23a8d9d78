using System.Collections;
using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	/// <summary>
	/// Hub of the laundry scene: the drag of clothes and soap, the washing machine and the rope.
	/// The child puts every cloth and the soap in the machine, washes, and pins each washed cloth
	/// on the rope; when the last one is pinned the game ends. Managers left unset are looked up in
	/// the scene.
	/// </summary>
	public class LaundryController : MonoBehaviour
	{
		public LaundryInteractionManager InteractionManager;
		public LaundryWashingMachineManager WashingMachineManager;
		public LaundryPinRopeManager PinRopeManager;
		public float finishDelay = 4f;

		public bool Finished { get; private set; }

		void Awake()
		{
			if (InteractionManager == null)
			{
				InteractionManager = FindObjectOfType<LaundryInteractionManager>();
			}
			if (WashingMachineManager == null)
			{
				WashingMachineManager = FindObjectOfType<LaundryWashingMachineManager>();
			}
			if (PinRopeManager == null)
			{
				PinRopeManager = FindObjectOfType<LaundryPinRopeManager>();
			}
		}

		void Start()
		{
			AudioEngine.Voice("Other/96").SetFormat(AudioFormat.mp3).Play();
		}

		public void Finish()
		{
			if (Finished)
			{
				return;
			}
			Finished = true;
			InteractionManager.DisableInteraction();
			StartCoroutine(finish());
		}

		public void backButton()
		{
			AudioEngine.Sound("General/BACK").Play();
			AppController.GetInstance().ExitGame(true);
		}

		private IEnumerator finish()
		{
			AudioEngine.Sound("General/SONG", "Music").SetFormat(AudioFormat.mp3).Play(false);
			yield return new WaitForSeconds(finishDelay);
			ActivityRuntimeData.instance.completed = true;
			AppController.GetInstance().ExitGame(true);
		}
	}
}
