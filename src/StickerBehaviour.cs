/*
 * Handles dragging one sticker from its side panel onto its target spot. At drag start it saves
 * the sticker's panel slot, leaves a faded shadow copy in that slot and tweens the sticker's size
 * toward the target image. While dragging it follows the pointer and shows the target image
 * whenever the sticker is within range. On release it either snaps into place with voices, sound,
 * particles and the OnStickerPlaced event, or shakes and tweens back to its slot. The static
 * IsObjectiveMode also requires the sticker to match the current objective.
 */
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StickerBehaviour : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [HideInInspector]
    public StickerData stickerData;
    /// <summary>
    /// Static, so one value is shared by every sticker; each game controller sets it in its Setup.
    /// </summary>
    public static bool IsObjectiveMode = false;
    public delegate void OnStickerPlacedDelegate(StickerData data);
    public event OnStickerPlacedDelegate OnStickerPlaced;

    private Transform m_originalFather;
    private GameObject m_shadowElementClone;

    /// <summary>
    /// Pointer-to-sticker offset in world units, taken at drag start so the sticker keeps its grip
    /// point instead of jumping to the cursor.
    /// </summary>
    private Vector2 m_offset;

    public void Movement() {
        // Moves the sticker into the drag container, outside the panel layout. The world position
        // is set right after, so the local values kept by this reparent do not matter.
        transform.SetParent(stickerData.components.dragDropContainer, false);
        Vector3 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        target.z = 0;
        transform.position = (Vector2)target - m_offset;
    }

    public void SetData() {
        m_originalFather = transform.parent;
        // The slot order, world position and size are saved in the element so ReturnToPanel can
        // restore them.
        stickerData.element.containerOrder = transform.GetSiblingIndex();
        stickerData.element.containerPosition = transform.position;
        stickerData.element.containerSize = ((RectTransform)transform).sizeDelta;
        stickerData.background.gameObject.SetActive(false);

        CreateShadow();
    }

    void SetSize()
    {
        // Stops any running size tween by its id so a new drag does not compete with an earlier
        // one; the new size is the target image's size, reached over one second.
        DOTween.Kill("StickerScale");
        Vector2 newSize = stickerData.element.placedImage.rectTransform.sizeDelta;
        stickerData.rectTransform.DOSizeDelta(newSize, 1).SetId("StickerScale");
    }

    void CreateShadow()
    {
        // The clone copies this whole GameObject. Removing its StickerBehaviour leaves a
        // placeholder that keeps the panel slot filled while the real sticker is dragged.
        m_shadowElementClone = Instantiate(this.gameObject);
        m_shadowElementClone.transform.SetParent(m_originalFather, false);
        m_shadowElementClone.transform.position = transform.position;
        m_shadowElementClone.transform.SetSiblingIndex(transform.GetSiblingIndex());
        Destroy(m_shadowElementClone.GetComponent<StickerBehaviour>());
        StickerData newStickerScript = m_shadowElementClone.GetComponent<StickerData>();
        newStickerScript.background.gameObject.SetActive(true);
        newStickerScript.icon.DOFade(.3f, 0);
    }

    bool IsOnRadio(Transform actualTransform) {
        // Distance is measured in viewport units, where 0 to 1 spans the screen. Example: points
        // at (0.50, 0.50) and (0.56, 0.58) are 0.1 apart, just within the default rangeToPlace of
        // 0.1.
        Vector2 p1 = Camera.main.WorldToViewportPoint(stickerData.element.placedImage.transform.position);
        Vector2 p2 = Camera.main.WorldToViewportPoint(actualTransform.position);
        if ((p1 - p2).magnitude <= stickerData.element.rangeToPlace) {
            return true;
        }
        return false;
    }

    void SetFinalPosition() {

        Vector2 finalPosition = stickerData.element.placedImage.transform.position;
        transform.DOMove(finalPosition, 0.5f).OnComplete(()=>
        {
            // Reparents only after the move ends and keeps the world position, so the sticker
            // becomes a sibling of its target image.
            transform.SetParent(stickerData.element.placedImage.transform.parent, true);
            stickerData.transform.DOBounce(new Vector2(1.3f, 1.3f), .8f, Ease.InOutExpo);
        });
        // A disabled component gets no more drag events, so a placed sticker cannot be picked up
        // again.
        this.enabled = false;
    }

    void CreateCorrectParticles() {
        GameObject correctParticles = Instantiate(stickerData.components.correctParticlesPrefab);
        correctParticles.transform.position = this.stickerData.element.placedImage.transform.position;
    }

    IEnumerator WaitToPick()
    {
        // Keeps the blocker, which OnEndDrag activates, on for three seconds after a placement.
        yield return new WaitForSeconds(3);
        stickerData.components.blocker.SetActive(false);
    }

    void PlaceSticker() {
        AudioSequence sequence = new AudioSequence("Correct", AudioCategory.voice);
        AudioSetup voice1 = TopicVoice();

        AudioSetup voice2 = CorrectVoice();
        sequence.Add(voice1, .5f).Add(voice2, 0);
        sequence.Play();

        CorrectSound().Play();
        SetFinalPosition();
        CreateCorrectParticles();
        // The listeners are the game controllers, which unsubscribe on the first call.
        if (OnStickerPlaced != null) {
            OnStickerPlaced(stickerData);
        }
    }

    void ReturnToPanel() {
        // Raycasts stay off until the return move finishes, so the sticker cannot be grabbed
        // mid-flight.
        stickerData.icon.raycastTarget = false;
        if (stickerData.element.shapeImage != null)
            stickerData.element.shapeImage.gameObject.SetActive(true);

        AudioSequence sequence = new AudioSequence("Incorrect", AudioCategory.voice);
        AudioSetup voice1 = IncorrectVoice_01();
        AudioSetup voice2 = IncorrectVoice_02();
        sequence.Add(voice1, .3f).Add(voice2, 0);
        sequence.Play();

        TweenCallback onCompleteVibrate = delegate
        {
            stickerData.element.placedImage.gameObject.SetActive(false);
        };

        TweenCallback onCompleteMove = delegate
        {
            stickerData.background.gameObject.SetActive(true);
            // Restores the panel parent and saved sibling index, then destroys the shadow that
            // held the slot.
            transform.SetParent(m_originalFather, false);
            transform.SetSiblingIndex(stickerData.element.containerOrder);
            Destroy(m_shadowElementClone);

            // Puts back the panel sprite that OnBeginDrag replaced for elements that have a shape
            // image.
            if (stickerData.element.shapeImage != null)
                stickerData.icon.sprite = stickerData.element.sprite;

            stickerData.components.blocker.SetActive(false);
            stickerData.icon.raycastTarget = true;
        };
        // The shake runs first, and the target image hides when it ends. Then the 0.7-second move
        // back runs together with the 0.7-second size tween.
        Sequence returnSequence = DOTween.Sequence();
        Sequence vibrateSequence = stickerData.rectTransform.DOShakeAnchorPos().OnComplete(onCompleteVibrate);
        Tween moveSequence = stickerData.rectTransform.DOMove(stickerData.element.containerPosition, 0.7f).OnComplete(onCompleteMove);
        Tween returnToOriginalSize = stickerData.rectTransform.DOSizeDelta(stickerData.element.containerSize, 0.7f);

        returnSequence.Append(vibrateSequence);
        returnSequence.Append(moveSequence);
        returnSequence.Join(returnToOriginalSize);
    }

    AudioSetup TopicVoice() {
        // The voice path is the element's name in lower case, under the scene folder that
        // StickerAudio adds.
        return StickerAudio.GetVoice(stickerData.element.name.ToLower());
    }

    AudioSetup CorrectVoice() {
        // The integer upper bound is exclusive, so this gives 1 or 2 with equal odds.
        int randomIndex = Random.Range(1, 3);
        AudioSetup returnVoice = null;

        switch(randomIndex)
        {
            case 1:
                returnVoice = StickerAudio.GetVoice("General/CorrectVoice_01");
                break;
            case 2:
                returnVoice = StickerAudio.GetVoice("General/CorrectVoice_02");
                break;
        }

        return returnVoice;
    }

    AudioSetup IncorrectVoice_01() {
        return StickerAudio.GetVoice("General/IncorrectVoice_01");
    }

    AudioSetup IncorrectVoice_02() {
        return StickerAudio.GetVoice("General/IncorrectVoice_02");
    }

    AudioSetup CorrectSound() {
        return StickerAudio.GetSound("CorrectSound");
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
            m_offset = Camera.main.ScreenToWorldPoint(eventData.position) - transform.position;
            SetData();
            SetSize();
        }
        // This sprite swap runs for any mouse button, unlike the setup above; OnEndDrag undoes it
        // for buttons other than left.
        if (stickerData.element.shapeImage != null)
            stickerData.icon.sprite = stickerData.element.placedImage.sprite;
    }

    public void OnDrag(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
            Movement();
            if (IsOnRadio(transform)) {
                if (stickerData.element.shapeImage != null)
                    stickerData.element.shapeImage.gameObject.SetActive(false);
                stickerData.element.placedImage.gameObject.SetActive(true);
            }
            else {
                if (stickerData.element.shapeImage != null)
                    stickerData.element.shapeImage.gameObject.SetActive(true);
                stickerData.element.placedImage.gameObject.SetActive(false);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (eventData.button != PointerEventData.InputButton.Left) {
            if (stickerData.element.shapeImage != null)
                stickerData.icon.sprite = stickerData.element.sprite;
            return;
        }
        // Objective mode also requires this sticker's name to match the current objective, so a
        // drop on the right spot with the wrong sticker still returns it.
        if (IsObjectiveMode) {
            if (IsOnRadio(transform)) {
                if (StickerObjectivesGameController.GetInstance().GetCurrentObjective().name == stickerData.element.name) {
                    PlaceSticker();
                    stickerData.components.blocker.SetActive(true);
                    StartCoroutine(WaitToPick());
                }
                else {
                    ReturnToPanel();
                }
            }
            else {
                ReturnToPanel();
            }
        }
        else {
            // Free mode places any sticker dropped within range.
            if (IsOnRadio(transform)) {
                PlaceSticker();
                stickerData.components.blocker.SetActive(true);
                StartCoroutine(WaitToPick());
            }
            else {
                ReturnToPanel();
            }
        }
    }
}
