/*
 * Pins a washed cloth to the rope when the player drags it onto this trigger. When the entering or
 * staying collider is the cloth being touched, PinCloth retags and reparents it, updates the rope
 * and machine managers, hides the pins and snaps the cloth below this trigger. While Tensor is
 * set, Update pushes the parent rigidbody upward each frame. After 0.2 seconds DestroyThis clears
 * Tensor, makes the parent dynamic and removes this trigger's collider, so no further trigger
 * events reach it.
 */
using Belsadex.Bravetor.Activities.Utils;
using Belsadex.Bravetor.Core.Audio;
using System.Collections;
using UnityEngine;

namespace Belsadex.Bravetor.Lessons.L22
{
	public class PinListener : MonoBehaviour
	{
		public LaundryController LaundryManager;
		public GameObject[] WashablesPosition;
		public GameObject[] Pins;
		bool Tensor;

		void OnTriggerEnter2D(Collider2D collider)
		{
			// Only the cloth the player is holding counts; a washed cloth that merely drifts into
			// the trigger is ignored.
			if (collider.tag == "LaundryWashedCloth" && LaundryManager.InteractionManager.ObjectTouched == collider.gameObject)
			{
				PinCloth(collider);
			}
		}

		/// <summary>
		/// Checked again on stay, so a cloth already overlapping when it becomes the touched object
		/// still gets pinned.
		/// </summary>
		void OnTriggerStay2D(Collider2D collider)
		{
			if (collider.tag == "LaundryWashedCloth" && LaundryManager.InteractionManager.ObjectTouched == collider.gameObject)
			{
				PinCloth(collider);
			}
		}

		private void PinCloth(Collider2D collider)
		{
			AudioEngine.Sound("Game/07L").SetFormat(AudioFormat.wav).Play();
			LaundryManager.InteractionManager.DisableInteraction();
			// The new tag no longer matches either trigger check, so the same cloth is not pinned
			// a second time.
			collider.gameObject.tag = "LaundryPinnedCloth";
			collider.gameObject.transform.parent = this.transform.parent;
			LaundryManager.InteractionManager.DisableInteraction();
			LaundryManager.InteractionManager.EnableInteraction();
			LaundryManager.WashingMachineManager.SetCanTend();
			LaundryManager.PinRopeManager.LeftWashablesPin--;
			for (int i = 0; i < Pins.Length; i++)
			{
				LaundryManager.PinRopeManager.Pins.Remove(Pins[i]);
			}
			AdjustToPin(collider.gameObject);
			LaundryManager.PinRopeManager.WashablesToPin--;
			Tensor = true;
			StartCoroutine(DestroyThis());
		}

		void Update()
		{
			if (Tensor == true)
			{
				transform.parent.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, 50));
			}
		}

		private void AdjustToPin(GameObject washableToPin)
		{
			washableToPin.GetComponent<Renderer>().sortingOrder = 10;
			for (int i = 0; i < Pins.Length; i++)
			{
				Pins[i].GetComponent<Renderer>().sortingOrder = 12;
				Pins[i].SetActive(false);
			}
			WashableModel washableModelTemp = washableToPin.GetComponent<WashableModel>();
			if (washableModelTemp.HangedSprite)
			{
				washableToPin.GetComponent<SpriteRenderer>().sprite = washableModelTemp.HangedSprite;
				Destroy(washableToPin.GetComponent<PolygonCollider2D>());
				washableToPin.AddComponent<PolygonCollider2D>();
				washableToPin.GetComponent<AnimalsBlinking>().Blinking = true;
			}
			Vector3 temp = this.transform.position;
			// Lowers the cloth by a quarter of the hanged sprite's height; a sprite 2 units tall
			// ends 0.5 units below this trigger.
			temp.y -= washableModelTemp.HangedSprite.bounds.size.y / 4;
			washableToPin.transform.position = temp;
			washableToPin.transform.eulerAngles = this.transform.parent.transform.eulerAngles;
		}

		IEnumerator DestroyThis()
		{
			yield return new WaitForSeconds(0.2f);
			Tensor = false;
			this.transform.parent.GetComponent<Rigidbody2D>().isKinematic = false;
			Destroy(GetComponent<Collider2D>());
		}
	}
}
