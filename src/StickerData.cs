/*
 * Holds the references of one sticker instance. SetData links it to the shared scene components
 * and its StickerElement, names the GameObject after the element, shows the element's sprite and
 * gives its StickerBehaviour a reference back to this component, which the behaviour needs before
 * any drag.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickerData : MonoBehaviour
{
    [HideInInspector]
    public StickerGameComponents components;

    public StickerBehaviour behaviour;
    public RectTransform rectTransform;
    public Image background;
    public Image icon;

    [HideInInspector]
    public StickerElement element;

    public void SetData(StickerGameComponents stickerComponents, StickerElement stickerElement)
    {
        components = stickerComponents;
        element = stickerElement;
        gameObject.name = stickerElement.name;
        SetIcon(stickerElement.sprite);
        behaviour.stickerData = this;
    }

    void SetIcon(Sprite sprite) {
        icon.sprite = sprite;
    }
}
