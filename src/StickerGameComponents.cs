/*
 * Scene references shared by every sticker and controller. elementHeight sets both the preferred
 * width and height of each sticker slot.
 */
using Belsadex.Bravetor.Core.Audio;
using UnityEngine;
using UnityEngine.UI;

public class StickerGameComponents : MonoBehaviour
{
    public float elementHeight = 130;

    public Transform elementsLeftParent;
    public Transform elementsRightParent;
    public Transform dragDropContainer;

    public GameObject stickerPrefab;
    public GameObject correctParticlesPrefab;
    public GameObject blocker;

    public Image finishFadeImage;
    public GameObject finishParticles;
}
