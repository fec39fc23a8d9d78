/*
 * Runs the free sticker game, where stickers may be placed in any order. Awake registers the
 * instance, turns objective mode off, sets up audio and builds one sticker per element across the
 * two panels. Start plays looping music and briefly shows each target spot, keeping the blocker up
 * meanwhile. When every element has been placed, the game is marked complete, the screen fades and
 * a final voice plays before Finish.
 */
using DG.Tweening;
using Belsadex.Bravetor.Activities.Games;
using Belsadex.Bravetor.Core.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StickerFreeGameController : Belsadex.Bravetor.Activities.Games.GameController
{
    public static StickerFreeGameController Instance;
    
    public StickerGameComponents components;

    public List<StickerElement> objectives = new List<StickerElement>();

    public bool randomPositions;

    private List<StickerBehaviour> stickersBehaviour = new List<StickerBehaviour>();

    private int m_objectivesFinished = 0;
    private bool m_completed;

    void Awake()
    {
        Setup();
    }

    protected override void Start()
    {
        base.Start();
        IdleMusic().Loop().Play();
        // The end of each element's fade clears the blocker, so the first element to finish frees
        // input for all.
        components.blocker.SetActive(true);
        for (int i = 0; i < stickersBehaviour.Count; i++)
        {
            StickerBehaviour currentSticker = stickersBehaviour[i];
            currentSticker.stickerData.icon.rectTransform.DOBounce(new Vector2(1.10f, 1.10f), 1f, Ease.InOutExpo).SetLoops(2);

            StickerElement currentElement = currentSticker.stickerData.element;
            currentElement.placedImage.gameObject.SetActive(true);

            Color newColor = currentElement.placedImage.color;
            // The original color is kept so the spot returns to its authored alpha after being
            // shown fully opaque and then faded.
            Color initialColor = newColor;
            newColor.a = 1;

            currentElement.placedImage.color = newColor;

            currentElement.placedImage.rectTransform.DOBounce(new Vector2(1.10f, 1.10f), 1f, Ease.InOutExpo).SetLoops(2).OnComplete(() =>
            {
                currentElement.placedImage.DOFade(0, 1).OnComplete(() =>
                {
                    currentElement.placedImage.color = initialColor;
                    currentElement.placedImage.gameObject.SetActive(false);
                    components.blocker.SetActive(false);
                });
            }
            );
        }
    }

    public override bool IsCompleted() {
        return m_completed;
    }

    AudioSetup IdleMusic() {
        return StickerAudio.GetSound("IdleMusic");
    }

    void Setup() {
        SetInstance();
        StickerBehaviour.IsObjectiveMode = false;
        components.blocker.SetActive(false);
        StickerAudio.Setup();
        CreateStickers();
    }

    public static StickerFreeGameController GetInstance() {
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
            // Even indexes go right and odd ones go left, so elements 0, 2 and 4 go right and 1
            // and 3 go left; left stickers with a shape image get their background turned 180
            // degrees.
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
        // Unsubscribing first means each sticker is counted once.
        stickerData.behaviour.OnStickerPlaced -= OnStickerPlaced;
        components.blocker.SetActive(false);
        m_objectivesFinished++;
        // Example: with 5 elements, the fifth placement completes the game.
        if (m_objectivesFinished == objectives.Count)
        {
            m_completed = true;
            // Both coroutines start now: the fade begins at 3 seconds, the final voice at 4 and
            // Finish at 9.
            StartCoroutine(FinalFade());
            StartCoroutine(WaitToFinish());
        }
    }
    #endregion
}
