/*
 * Lets the player drag a cash item onto the cashier in the food game. On start it gives its canvas
 * its own sorting order, plays a one-time dance animation and shows the price through the
 * FoodController singleton. While dragged with the left button it follows the pointer. Dropped on
 * the cashier, it slides there, starts the payment coroutine and plays the drop sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;

public class CashBehaviour : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    private FoodController controller;

    private void Start()
    {
        this.gameObject.GetComponent<Canvas>().overrideSorting = true;
        controller = FoodController.GetInstance();
        controller.PlayWantedAnimation("DANCING 01", FTRuntime.SwfClipController.LoopModes.Once, null);
        controller.ShowPrice();
    }

    void Movement()
    {
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePosition.z = 0;
        transform.GetComponent<RectTransform>().position = mousePosition;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // With raycasts off on the dragged image, the drop raycast sees what lies beneath it, such
        // as the cashier.
        eventData.pointerDrag.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
            Movement();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerCurrentRaycast.gameObject == controller.cashier)
        {
            this.transform.DOMove(controller.cashierTransform.position, 1f);
            StartCoroutine(controller.PayDone());
            controller.DropMoneySound().Play();
        }
        else
        {
            // A miss makes the image a raycast target again so it can be dragged once more.
            eventData.pointerDrag.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
        }
    }

}
