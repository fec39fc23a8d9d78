using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L21
{
	/// <summary>
	/// The kitchen's buttons: the menu (leave) button in the kitchen, and the back buttons of the
	/// pan and microwave views. Only the buttons of the current view are shown. The back buttons
	/// send "backFromPan" / "backFromMicrowave" here.
	/// </summary>
	public class KitchenInterfaceManager : MonoBehaviour
	{
		public KitchenController KitchenController;
		public GameObject menuButton;
		public GameObject panButton;
		public GameObject microwaveButton;
		public Belsadex.Utilities.Button backToKitchenPan;
		public Belsadex.Utilities.Button backToKitchenMicrowave;

		void Awake()
		{
			if (KitchenController == null)
			{
				KitchenController = FindObjectOfType<KitchenController>();
			}
			if (backToKitchenPan == null)
			{
				backToKitchenPan = makeBackButton("backToKitchenPan", "backFromPan", panButton);
			}
			if (backToKitchenMicrowave == null)
			{
				backToKitchenMicrowave = makeBackButton("backToKitchenMicrowave", "backFromMicrowave", microwaveButton);
			}
		}

		void Start()
		{
			ActivateMenuButton();
		}

		public void ActivatePanButton()
		{
			show(true, false, false);
		}

		public void ActivateMicrowaveButton()
		{
			show(false, true, false);
		}

		public void ActivateMenuButton()
		{
			show(false, false, true);
		}

		/// <summary>
		/// Back from the pan: the fry is finished at once and the kitchen comes back.
		/// </summary>
		public void backFromPan()
		{
			if (!backToKitchenPan.enabled)
			{
				return;
			}
			KitchenController.Components.PanManager.FinishFry();
		}

		public void backFromMicrowave()
		{
			if (!backToKitchenMicrowave.enabled)
			{
				return;
			}
			KitchenController.Components.MicrowaveManager.GetOutMicrowave();
			ActivateMenuButton();
		}

		private void show(bool pan, bool microwave, bool menu)
		{
			if (panButton != null)
			{
				panButton.SetActive(pan);
			}
			if (microwaveButton != null)
			{
				microwaveButton.SetActive(microwave);
			}
			if (menuButton != null)
			{
				menuButton.SetActive(menu);
			}
		}

		private Belsadex.Utilities.Button makeBackButton(string name, string message, GameObject holder)
		{
			GameObject buttonObject = holder != null ? holder : new GameObject(name);
			Belsadex.Utilities.Button button = buttonObject.GetComponent<Belsadex.Utilities.Button>();
			if (button == null)
			{
				button = buttonObject.AddComponent<Belsadex.Utilities.Button>();
			}
			button.listener = gameObject;
			button.message = message;
			return button;
		}
	}
}
