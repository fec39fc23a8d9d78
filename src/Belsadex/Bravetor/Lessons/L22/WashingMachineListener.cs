/*
 * Lets the player drop laundry and soap into the washing machine. The trigger callbacks track
 * which tagged items overlap the machine and remember the held one, shrinking it while the pointer
 * is near the machine centre. Exits queue items to grow back toward 0.7 scale. On a mouse release
 * near the centre, the held item is pulled into the machine and shrunk until it is hidden, and the
 * machine's counters are updated. Dropping soap also closes the door and enables washing.
 */
using Belsadex.Bravetor.Core.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belsadex.Bravetor.Activities.Utils;

namespace Belsadex.Bravetor.Lessons.L22
{
	public class WashingMachineListener : MonoBehaviour
	{
		public LaundryController LaundryManager;
		public GameObject CenterWashingMachine;
		List<GameObject> WashablesToAdjust = new List<GameObject>();
		List<GameObject> WashablesTriggering = new List<GameObject>();
		/// <summary>
		/// World-unit radius around the machine centre: within it a release counts as a drop and
		/// the held item shrinks.
		/// </summary>
		public float DistanceToPutIn = 11f;
		public bool Entering;
		GameObject TempCloth;
		GameObject WashableTriggering;
		private bool Adjust;
		bool Triggering;

		/// <summary>
		/// CheckEvents sets Adjust on a drop, so AdjustWashable starts moving the item in the same
		/// frame, while AdjustExitWashable returns early and leaves it alone.
		/// </summary>
		void Update()
		{
			CheckEvents();
			AdjustWashable();
			AdjustExitWashable();
		}

		void CheckEvents()
		{
			if (Input.GetMouseButtonUp(0) == true && Triggering == true && LaundryManager.InteractionManager.ObjectTouched != null)
			{
				// Entering stays true while an item is being pulled in, so releases during that
				// animation are ignored.
				if (Entering == false)
				{
					GameObject cloth = LaundryManager.InteractionManager.ObjectTouched;
					for (int i = 0; i < WashablesTriggering.Count; i++)
					{
						if (cloth == WashablesTriggering[i])
						{
							// Measures from the pointer, not from the item, so the release itself
							// must be within DistanceToPutIn of the centre.
							if (Vector3.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition), CenterWashingMachine.transform.position) < DistanceToPutIn)
							{
								Triggering = false;
								LaundryManager.InteractionManager.ObjectTouched.GetComponent<Rigidbody2D>().isKinematic = true;
								LaundryManager.InteractionManager.MovingWashable = false;
								LaundryManager.InteractionManager.ObjectTouched = null;
								// TempCloth keeps the item after ObjectTouched is cleared, so
								// AdjustWashable can go on animating it.
								TempCloth = WashableTriggering; Adjust = true;
								// The voice only plays while LeftWashables is nonzero, but the
								// counter is decremented on every drop, soap included.
								if (LaundryManager.WashingMachineManager.LeftWashables != 0)
								{
									WashablesVoice(LaundryManager.InteractionManager.ObjectModel);
								}
								LaundryManager.WashingMachineManager.LeftWashables--;
								LaundryManager.WashingMachineManager.PutClothesInside(WashableTriggering);
								LaundryManager.WashingMachineManager.StopBlink();
								
								//add soap and close the door
								if (cloth.tag == "LaundrySoap")
								{
									cloth.GetComponent<SpriteRenderer>().sortingOrder = 99;
									cloth = null;
									LaundryManager.WashingMachineManager.SoapEntered = true;
									LaundryManager.WashingMachineManager.CloseDoor();
									LaundryManager.WashingMachineManager.StopBlink();
									LaundryManager.WashingMachineManager.StartOnBlink();
									LaundryManager.WashingMachineManager.CanWash();
									AudioEngine.Sound("Game/09L").SetFormat(AudioFormat.wav).Play();
									// Cancels any pending WashingMachineVoice, so only one delayed
									// machine voice plays.
									StopAllCoroutines();
									StartCoroutine(WashingMachineVoice());
								}
							}
						}
					}
				}
			}
		}

		IEnumerator WashingMachineVoice()
		{
			yield return new WaitForSeconds(1f);
			AudioEngine.Voice("Other/98", "Machine").SetFormat(AudioFormat.mp3).Play();
		}

		void OnTriggerEnter2D(Collider2D collider)
		{
			if (collider.tag == "LaundryCloth" || collider.tag == "LaundrySoap")
			{
				Triggering = true;
				if (collider.gameObject == LaundryManager.InteractionManager.ObjectTouched)
					WashableTriggering = collider.gameObject;
				if (!WashablesTriggering.Contains(collider.gameObject))
					WashablesTriggering.Add(collider.gameObject);
				if (WashableTriggering != null && Adjust == false && Vector3.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition), CenterWashingMachine.transform.position) < DistanceToPutIn)
				{
					// Each call closes a Time.deltaTime*4 share of the gap to 0.3; at 60 fps that
					// is about 6.7 percent.
					WashableTriggering.transform.localScale = Vector3.Lerp(WashableTriggering.transform.localScale, new Vector3(0.3f, 0.3f, 1), Time.deltaTime * 4);
				}
			}
		}

		void OnTriggerStay2D(Collider2D collider)
		{
			if (collider.tag == "LaundryCloth" || collider.tag == "LaundrySoap")
			{
				Triggering = true;
				if (collider.gameObject == LaundryManager.InteractionManager.ObjectTouched)
					WashableTriggering = collider.gameObject;
				if (!WashablesTriggering.Contains(collider.gameObject))
					WashablesTriggering.Add(collider.gameObject);
				if (WashableTriggering == null)
					return;
				if (WashableTriggering == LaundryManager.InteractionManager.ObjectTouched && Adjust == false && Vector3.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition), CenterWashingMachine.transform.position) < DistanceToPutIn)
				{
					WashableTriggering.transform.localScale = Vector3.Lerp(WashableTriggering.transform.localScale, new Vector3(0.3f, 0.3f, 1), Time.deltaTime * 4);
				}
			}
		}

		void OnTriggerExit2D(Collider2D collider)
		{
			// While an item is being pulled in, exits are ignored, so the shrinking item is never
			// queued to grow back.
			if (Adjust == true)
				return;

			Triggering = false;
			if (!WashablesToAdjust.Contains(collider.gameObject))
				WashablesToAdjust.Add(collider.gameObject);
			WashableTriggering = null;
			WashablesTriggering.Remove(collider.gameObject);
		}

		void AdjustExitWashable()
		{
			if (Adjust == true)
				return;
			for (int i = 0; i < WashablesToAdjust.Count; i++)
			{
				if (Triggering == true)
				{
					for (int j = 0; j < WashablesTriggering.Count; j++)
					{
						// Queued items stop growing back while the held item still overlaps the
						// machine.
						if (!WashablesTriggering.Contains(LaundryManager.InteractionManager.ObjectTouched))
						{
							WashablesToAdjust[i].transform.localScale = Vector3.Lerp(WashablesToAdjust[i].transform.localScale, new Vector3(0.7f, 0.7f, 1), Time.deltaTime * 4);
						}
					}
				}
				else
				{
					WashablesToAdjust[i].transform.localScale = Vector3.Lerp(WashablesToAdjust[i].transform.localScale, new Vector3(0.7f, 0.7f, 1), Time.deltaTime * 4);
				}
			}
		}

		void AdjustWashable()
		{
			if (Adjust == false || WashableTriggering == null)
				return;

			TempCloth.transform.position = Vector3.Lerp(TempCloth.transform.position, CenterWashingMachine.transform.position, Time.deltaTime * 4f);
			TempCloth.transform.localScale = Vector3.Lerp(TempCloth.transform.localScale, new Vector3(0, 0, 0), Time.deltaTime * 4f);
			Entering = true;
			// The lerp toward zero never reaches it, so a scale of 0.1 is the cutoff at which the
			// item is hidden and removed from both lists.
			if (TempCloth.transform.localScale.x <= 0.1f)
			{
				Adjust = false;
				WashablesTriggering.Remove(TempCloth);
				WashablesToAdjust.Remove(TempCloth);
				TempCloth.SetActive(false);
				TempCloth = null;
				Entering = false;
			}
		}

		public void WashablesVoice(WashableModel model)
		{
			AudioEngine.Voice(model.Voice).SetFormat(AudioFormat.mp3).Play();
		}

		public float WashablesVoiceLength(WashableModel model)
		{
			// Builds the same mp3 voice as WashablesVoice but returns its length instead of
			// playing it.
			return AudioEngine.Voice(model.Voice).SetFormat(AudioFormat.mp3).GetLength();
		}
	}
}
