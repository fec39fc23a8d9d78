/*
 * Runs the objectives sticker game, where only the sticker named by the current objective can be
 * placed. Awake registers the instance, turns objective mode on and builds stickers in the same
 * way as the free game. Start also hides each shape image while the target spots are shown and
 * fades it back in afterwards. Each placement either moves on to the next objective through the
 * base class or, once none are left, marks the game complete and runs the fade, final voice and
 * Finish sequence.
 */
using DG.Tweening;
using Belsadex.Bravetor.Activities.Games;
using Belsadex.Bravetor.Core.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StickerObjectivesGameController : InstructionsGameController<StickerElement>
{
    public static StickerObjectivesGameController Instance;

    public StickerGameComponents components;

    public bool randomPositions;

    private List<StickerBehaviour> stickersBehaviour = new List<StickerBehaviour>();


    void Awake()
    {
        Setup();
    }

    protected override void Start()
    {
        base.Start();
        IdleMusic().Loop().Play();
        components.blocker.SetActive(true);
        for (int i = 0; i < stickersBehaviour.Count; i++)
        {
            StickerBehaviour currentSticker = stickersBehaviour[i];
            // Shape images are hidden while the target spots are shown and reappear once each
            // spot's fade ends.
            if (currentSticker.stickerData.element.shapeImage != null)
                currentSticker.stickerData.element.shapeImage.gameObject.SetActive(false);
            currentSticker.stickerData.icon.rectTransform.DOBounce(new Vector2(1.10f, 1.10f), 1f, Ease.InOutExpo).SetLoops(2);

            StickerElement currentElement = currentSticker.stickerData.element;
            currentElement.placedImage.gameObject.SetActive(true);

            Color newColor = currentElement.placedImage.color;
            Color initialColor = newColor;
            newColor.a = 1;

            currentElement.placedImage.color = newColor;

            currentElement.placedImage.rectTransform.DOBounce(new Vector2(1.10f, 1.10f), 1f, Ease.InOutExpo).SetLoops(2).OnComplete(() =>
            {
                currentElement.placedImage.DOFade(0, 1).OnComplete(() =>
                {
                    currentElement.placedImage.color = initialColor;
                    currentElement.placedImage.gameObject.SetActive(false);
                    // The first element whose fade ends clears the blocker for all.
                    components.blocker.SetActive(false);
                    if (currentSticker.stickerData.element.shapeImage != null)
                    {
                        currentSticker.stickerData.element.shapeImage.gameObject.SetActive(true);
                        Color newColor2 = currentSticker.stickerData.element.shapeImage.color;
                        // The alpha is set to zero before the one-second fade, so the shape fades
                        // in from fully transparent whatever its authored alpha.
                        newColor2.a = 0;
                        currentSticker.stickerData.element.shapeImage.color = newColor2;
                        currentSticker.stickerData.element.shapeImage.DOFade(1, 1);
                    }
                });
            }
            );
        }
    }

    AudioSetup IdleMusic() {
        // Unlike the free game, the music is requested in mp3 format.
        return StickerAudio.GetSound("IdleMusic").SetFormat(AudioFormat.mp3);
    }

    void Setup() {
        SetInstance();
        StickerBehaviour.IsObjectiveMode = true;
        components.blocker.SetActive(false);
        // Unlike the free game, StickerAudio.Setup is not called here; only the bundle default is
        // set.
        AudioEngine.instance.defaultFromBundle = true;
        CreateStickers();
    }

    public static StickerObjectivesGameController GetInstance() {
        return Instance;
    }

    void SetInstance() {
        if (Instance == null) {
            Instance = this;

        }
        else {
            Destroy(gameObject);
        }
    }

    void CreateStickers() {

        // The order is shuffled before the loop, so the panel sides below follow the new order.
        if (randomPositions)
            objectives.Shuffle<StickerElement>();

        for (int i = 0; i < objectives.Count; i++) {

            StickerElement objective = objectives[i];

            GameObject newStickerGameObject = Instantiate(components.stickerPrefab);
            StickerData newStickerScript = newStickerGameObject.GetComponent<StickerData>();
            newStickerScript.SetData(components, objective);
            newStickerScript.behaviour.OnStickerPlaced += OnStickerPlaced;
            stickersBehaviour.Add(newStickerScript.behaviour);
            // Same split as the free game: even indexes go right, and odd ones go left with shape
            // backgrounds turned 180 degrees.
            if (i % 2 == 0) {
                newStickerGameObject.transform.SetParent(components.elementsRightParent, false);
            }
            else {
                newStickerGameObject.transform.SetParent(components.elementsLeftParent, false);
                if (objective.shapeImage != null)
                    newStickerScript.background.transform.Rotate(new Vector3(0, 0, 180));
            }
            LayoutElement le = newStickerGameObject.AddComponent<LayoutElement>();
            le.preferredHeight = components.elementHeight;
            // The width also uses elementHeight, so every slot is square.
            le.preferredWidth = components.elementHeight;
        }
    }

    IEnumerator FinalFade() {
        yield return new WaitForSeconds(3);
        components.finishFadeImage.gameObject.SetActive(true);
        components.finishParticles.SetActive(true);
        components.finishFadeImage.DOFade(0.7f, 1);
    }

    /// <summary>
    /// Ends the game at once through Finish, skipping the completion sequence.
    /// </summary>
    public void Back()
    {
        Finish();
    }

    IEnumerator WaitToFinish()
    {
        yield return new WaitForSeconds(4);
        FinalVoice().Play();
        yield return new WaitForSeconds(5);
        Finish();
    }

    AudioSetup FinalVoice() {
        return StickerAudio.GetVoice("General/FinalVoice");
    }

    #region Callbacks
    public void OnStickerPlaced(StickerData stickerData)
    {
        // Unsubscribing means each sticker's placement reaches this method once.
        stickerData.behaviour.OnStickerPlaced -= OnStickerPlaced;
        components.blocker.SetActive(false);
        // The game finishes when the base class reports no objectives left; otherwise
        // NextObjective moves the current objective, which changes the name OnEndDrag accepts.
        if (GetObjectivesLeft() == 0)
        {
            m_completed = true;
            // The fade begins 3 seconds after this placement, the final voice at 4 and Finish at
            // 9.
            StartCoroutine(FinalFade());
            StartCoroutine(WaitToFinish());
        }
        else
        {
            NextObjective();
        }
    }
    #endregion
}
