/*
 * A memory card that flips face up with DOTween when clicked. It rotates edge-on while growing to
 * 1.2, hides its back at that point, then rotates back and restores its scale. It reports the
 * click to the CardsController singleton, which matches cards by GetSpriteName.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class CardBehaviour : MonoBehaviour
{
    [Header("Components")]
    public Image outline;
    public Image icon;
    public Image reverse;
    public Button button;
    [HideInInspector]
    public Card card;

    public string GetSpriteName()
    {
        return icon.sprite.name;
    }

    public void OnClick()
    {
        //Proceso de volteo de carta
        Vector3 aux = this.gameObject.transform.localEulerAngles;
        this.transform.DOLocalRotate(new Vector3(90, 0, aux.z), 0.5f).SetEase(Ease.InCirc).OnPlay(() =>
        {
            this.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f);
        }).OnComplete(()=>
        {
            this.reverse.gameObject.SetActive(false);
            this.transform.DOLocalRotate(new Vector3(0, 0, aux.z), 0.5f).SetEase(Ease.OutCirc);
            this.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
        });


        // Reported at once, not when the flip ends, so the controller's touch lock and pair check
        // start during the animation.
        CardsController.GetInstance().CardTouched(this);
    }
}
