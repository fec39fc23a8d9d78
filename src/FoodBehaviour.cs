	/*
	 * Lets a food item be dragged by the pointer and dropped on the basket. A drop on the basket
	 * whose lowercased name equals controller.typeOfFood adds the item to the basket list and
	 * tweens it into the next basket slot. It also blocks input for 1.6 seconds, plays the drop
	 * sound and count voice, and updates the counter. After the last wanted item, the basket stops
	 * taking hits and a surprise animation plays before TimeToPay. Any other drop tweens the item
	 * back to where the drag began.
	 */
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using DG.Tweening;
	using System.Collections;
	using Belsadex.Bravetor.Core.Audio;
	public class FoodBehaviour : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler {
		FoodController controller;
		Vector2 m_offset;
		Vector3 m_initialPosition;
		Vector3 m_finalPosition;
		float m_rangeToPlace = 0.1f;
		
		void Start() {
			controller = FoodController.GetInstance ();
			
			}
			
	private void Movement()
    {
    	
			// The pointer's screen position is converted to world space and flattened to z = 0 so
			// the item stays on the canvas plane.
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		     
		     mousePosition.z = 0;

		     transform.GetComponent<RectTransform>().position = mousePosition;
    }

	private void PlaceFoodInBasket( ) {
		controller.foodThatIsInBasket.Add(gameObject);

		// The slot is chosen by basketPositionIndex before it is incremented, so items fill
		// basketPositions in order 0, 1, 2 and so on.
		Vector3 finalPosition = controller.basketPositions[controller.basketPositionIndex].position; 

		transform.SetParent (controller.baskedFoodParent);
		transform.DOMove (finalPosition, 0.5f, false);


		controller.basketPositionIndex++;
		
	}
	
	void PlaceFoodInInitialPosition(PointerEventData data){
		   // The blocker is raised on every tween update and lowered when the tween completes, so
		   // other items can't be picked while this one returns.
		   transform.DOMove(m_initialPosition, 1).OnUpdate(() => {
		   	controller.blocker.SetActive(true);
		   }).OnComplete(()=>{
		   	controller.blocker.SetActive(false);
		   });
		   // raycastTarget is restored only on this return path, so items placed in the basket
		   // stay unclickable.
		   data.pointerDrag.GetComponent<Image>().raycastTarget = true;
	}
    IEnumerator TimeBetweenPicks( ) {
    	controller.blocker.SetActive(true);
		yield return new WaitForSeconds(1.6f);
		controller.blocker.SetActive(false);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		m_initialPosition = transform.position;
		 
		 // Turning off the dragged image's raycast lets the drop raycast see what lies beneath it,
		 // such as the basket.
		 eventData.pointerDrag.GetComponent<Image>().raycastTarget = false;	
	}

    public void OnDrag(PointerEventData eventData)
    {
    	if (eventData.button==PointerEventData.InputButton.Left) {
    		Movement();
    	}
    }

	public void OnEndDrag(PointerEventData eventData)
	{
		// This compares the drop target with controller.basket. The basket only accepts hits after
		// NextObjective turns its raycastTarget on.
		if (eventData.pointerCurrentRaycast.gameObject == controller.basket) {
			
			if (gameObject.name.ToLower() == controller.typeOfFood)
			{								
				PlaceFoodInBasket();
				StartCoroutine(TimeBetweenPicks());
				// FoodCountVoice reads basketPositionIndex after PlaceFoodInBasket has incremented
				// it, so it speaks 1, 2 and so on.
				AudioSequence newSequence = AudioEngine.VoiceSequence("DropAudio");
				newSequence
					.Add(controller.DropBasketSound(), 0f)
					.Add(controller.FoodCountVoice(), 0f);
				newSequence.Play();
				
				// The check runs before this drop's DrawNumber, and the count was already lowered
				// once when the character arrived. So with 3 wanted the values go 2, 1, 0, and the
				// third drop finds 0 and ends the order.
				if (controller.numberOfWantedFood == 0) {
					controller.DrawNumber();
					controller.basket.GetComponent<Image>().raycastTarget = false;
					controller.PlayWantedAnimation("SURPRISE 01", FTRuntime.SwfClipController.LoopModes.Once, ()=>{
						controller.TimeToPay();
					});
				} else {
					controller.DrawNumber();
				}
			} else {
				PlaceFoodInInitialPosition(eventData);
			}
			
		} else {
			PlaceFoodInInitialPosition(eventData);
			
		}

	}

}
