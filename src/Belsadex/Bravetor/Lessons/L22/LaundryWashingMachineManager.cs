using System.Collections;
using System.Collections.Generic;
using Belsadex.Bravetor.Activities.Utils;
using Belsadex.Bravetor.Core.Audio;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	/// <summary>
	/// The washing machine. It counts the clothes and the soap still to put in (LeftWashables);
	/// the soap closes the door and lights the power button (CanWash). A tap on the power button
	/// (Button message "PowerOn") washes for washTime seconds; then the door opens and the clothes
	/// come out clean one at a time, the next each time one is pinned (SetCanTend).
	/// </summary>
	public class LaundryWashingMachineManager : MonoBehaviour
	{
		public LaundryController LaundryController;
		public GameObject Door;
		public GameObject Drum;
		public AnimalsBlinking DoorBlink;
		public AnimalsBlinking OnButtonBlink;
		public Transform OutPosition;
		public float washTime = 6f;

		[HideInInspector]
		public int LeftWashables;
		[HideInInspector]
		public bool SoapEntered;

		public bool DoorClosed { get; private set; }
		public bool Washing { get; private set; }
		public bool Washed { get; private set; }

		private bool _canWash;
		private List<GameObject> _inside = new List<GameObject>();

		public int ClothesInside { get { return _inside.Count; } }

		void Awake()
		{
			if (LaundryController == null)
			{
				LaundryController = FindObjectOfType<LaundryController>();
			}
		}

		void Start()
		{
			if (LeftWashables == 0)
			{
				LeftWashables = GameObject.FindGameObjectsWithTag("LaundryCloth").Length + GameObject.FindGameObjectsWithTag("LaundrySoap").Length;
			}
			setBlink(DoorBlink, true);
		}

		public void PutClothesInside(GameObject washable)
		{
			if (washable != null && washable.tag == "LaundryCloth" && !_inside.Contains(washable))
			{
				_inside.Add(washable);
			}
		}

		public void StopBlink()
		{
			setBlink(DoorBlink, false);
			setBlink(OnButtonBlink, false);
		}

		public void StartOnBlink()
		{
			setBlink(OnButtonBlink, true);
		}

		public void CloseDoor()
		{
			DoorClosed = true;
			AudioEngine.Sound("Game/11L").SetFormat(AudioFormat.wav).Play();
			if (Door != null)
			{
				Door.SetActive(true);
			}
		}

		public void CanWash()
		{
			_canWash = true;
		}

		public void PowerOn()
		{
			if (!_canWash || Washing || Washed)
			{
				return;
			}
			_canWash = false;
			StopBlink();
			StartCoroutine(wash());
		}

		/// <summary>
		/// The pinned cloth is on the rope: the next clean one comes out.
		/// </summary>
		public void SetCanTend()
		{
			takeOutNext();
		}

		void Update()
		{
			if (Washing && Drum != null)
			{
				Drum.transform.Rotate(0f, 0f, -360f * Time.deltaTime);
			}
		}

		private IEnumerator wash()
		{
			Washing = true;
			AudioEngine.Sound("Game/10L", "Washing").SetFormat(AudioFormat.wav).Loop(true).Play();
			yield return new WaitForSeconds(washTime);
			AudioEngine.StopSound("Washing");
			Washing = false;
			Washed = true;

			DoorClosed = false;
			AudioEngine.Sound("Game/11L").SetFormat(AudioFormat.wav).Play();
			if (Door != null)
			{
				Door.SetActive(false);
			}
			LaundryController.PinRopeManager.StartPinning(_inside.Count);
			takeOutNext();
		}

		private void takeOutNext()
		{
			if (!Washed || _inside.Count == 0)
			{
				return;
			}
			GameObject cloth = _inside[0];
			_inside.RemoveAt(0);

			WashableModel model = cloth.GetComponent<WashableModel>();
			SpriteRenderer sprite = cloth.GetComponent<SpriteRenderer>();
			if (model != null && sprite != null && model.CleanedSprite != null)
			{
				sprite.sprite = model.CleanedSprite;
			}
			cloth.tag = "LaundryWashedCloth";
			cloth.transform.position = OutPosition != null ? OutPosition.position : transform.position;
			cloth.transform.localScale = model != null && model.CleanScale != Vector3.zero ? model.CleanScale : Vector3.one;
			cloth.SetActive(true);
			Rigidbody2D body = cloth.GetComponent<Rigidbody2D>();
			if (body != null)
			{
				body.isKinematic = false;
			}
		}

		private static void setBlink(AnimalsBlinking blink, bool on)
		{
			if (blink != null)
			{
				blink.Blinking = on;
			}
		}
	}
}
