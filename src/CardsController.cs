/*
 * Runs a memory pairs game over several rounds. Clicking the box plays a short intro, then
 * NextLevel either finishes after the last round or builds a new round with one more pair. The
 * cards are split between top and bottom rows whose layout groups are switched off at the end of
 * the frame. Each card click goes to CardTouched, which stores the first pick, compares on the
 * second and plays a fly-away or flip-back animation. Every touch locks input for a few seconds,
 * and once all pairs are found the next round starts six seconds later.
 */
using Belsadex.Bravetor.Activities.Games;
using Belsadex.Bravetor.Activities.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Data for one card face; matching uses only its icon's sprite name.
/// </summary>
[System.Serializable]
public class Card
{
    public Sprite icon;
}

public class CardsController : Belsadex.Bravetor.Activities.Games.GameController
{
    private static CardsController Instance;

    [Header("Transform Components")]
    public Transform topContainer;
    public Transform bottomContainer;

    [Header("GameObject Components")]
    public GameObject cardPrefab;
    public GameObject background;
    public GameObject initialElements;
    public GameObject finalElements;
    public GameObject box;
    public GameObject smoke;
    public GameObject winContainer;

    [Header("CanvasGroup Components")]
    public CanvasGroup panel;
    public CanvasGroup blocker;

    [Header("Int Components")]
    public int numberOfRounds;
    public int initialNumberOfPairs;

    [HideInInspector] public int roundNumber;
    [HideInInspector] public int numberOfCards;
    [HideInInspector] public int numberOfObjectivesLeft;

    [HideInInspector] public List<GameObject> cardsInstances;
    public List<Card> cards = new List<Card>();

    CardBehaviour m_firstCard;
    CardBehaviour m_secondCard;

    bool m_canTouch;

    bool m_completed;

    private void Awake()
    {
        SetInstance();
    }

    public static CardsController GetInstance()
    {
        return Instance;
    }

    /// <summary>
    /// The first controller becomes the shared instance; any later one destroys its own component,
    /// not its GameObject.
    /// </summary>
    void SetInstance()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public override bool IsCompleted()
    {
        return this.m_completed;
    }

    /// <summary>
    /// Killing the "Count" tween makes each call restart the lock rather than stack. A touch locks
    /// for 3 s, and a second pick's comparison then restarts it at 5 s for a match or 3 s for a
    /// miss.
    /// </summary>
    public void StartTouchTimer(float seconds)
    {
        EnableTouch(false);

        DOTween.Kill("Count", false);
        float secs = seconds;

        DOTween.To(() => seconds, x => seconds = x, 0, seconds).SetId("Count").OnComplete(() => {
            EnableTouch(true);
        });
    }
    
    void EnableTouch(bool enable)
    {
        m_canTouch = enable;
        if (m_canTouch)
        {
            panel.interactable = true;
        }
        else
        {
            panel.interactable = false;
        }
    }

    void EnableHorizontalLayout()
    {
        topContainer.GetComponent<HorizontalLayoutGroup>().enabled = true;
        bottomContainer.GetComponent<HorizontalLayoutGroup>().enabled = true;
    }

    IEnumerator DisableHorizontalCoroutine()
    {
        // The layout groups place the new cards once, then are turned off so they no longer drive
        // card positions.
        yield return new WaitForEndOfFrame();
        topContainer.GetComponent<HorizontalLayoutGroup>().enabled = false;
        bottomContainer.GetComponent<HorizontalLayoutGroup>().enabled = false;
    }

    public IEnumerator InitialBlocker()
    {
        yield return new WaitForSeconds(3f);
        this.blocker.gameObject.SetActive(false);
    }

    void ResetPicks()
    {
        m_firstCard = null;
        m_secondCard = null;
    }

    /// <summary>
    /// numberOfObjectivesLeft must be set first, because card i takes icon i modulo that count. For
    /// example, 6 cards with 3 objectives get icons 0,1,2,0,1,2, so each of the first three
    /// shuffled icons appears twice, and cards must hold at least that many entries.
    /// </summary>
    public void CreateCards(int numberOfCards)
    {
        EnableHorizontalLayout();

        cards.Shuffle();

        for (int i = 0; i < numberOfCards; i++)
        {
            GameObject cardInstance = Instantiate(cardPrefab);
            cardsInstances.Add(cardInstance);

            CardBehaviour card = cardInstance.GetComponent<CardBehaviour>();
            card.icon.sprite = cards[i % numberOfObjectivesLeft].icon;
        }

        // After shuffling, even indices go to the top row and odd ones to the bottom; the card
        // count is always even, so the rows split evenly.
        cardsInstances.Shuffle();

        for (int i = 0; i < cardsInstances.Count; i++)
        {
            GameObject cardInstance = cardsInstances[i];
            if (i % 2 == 0)
            {
                cardInstance.transform.SetParent(topContainer, false);
                cardInstance.transform.Rotate(new Vector3(0, 0, Random.Range(-15f, 15f)));
            }
            else
            {
                cardInstance.transform.SetParent(bottomContainer, false);
                cardInstance.transform.Rotate(new Vector3(0, 0, Random.Range(-15f, 15f)));
            }
        }

        StartCoroutine(DisableHorizontalCoroutine());
    }

    public void CardTouched(CardBehaviour card)
    {
        card.button.interactable = false;
        OnTouchCard();
        // The touched card is disabled so it cannot be picked twice as a pair; after comparing,
        // a wrong pair is re-enabled and a matched pair stays out of play.
        if (m_firstCard == null)
        {
            m_firstCard = card;

        }
        else
        {
            m_secondCard = card;
            CompareCards();
            bool again = m_firstCard.GetSpriteName() != m_secondCard.GetSpriteName();
            m_firstCard.button.interactable = again;
            m_secondCard.button.interactable = again;
        }
    }

    void CompareCards()
    {
        if (m_firstCard.GetSpriteName() == m_secondCard.GetSpriteName())
        {
            numberOfObjectivesLeft--;
            string winnerName = this.m_firstCard.GetSpriteName();
            for (int i = 0; i < cardsInstances.Count; i++)
            {
                CardBehaviour card = cardsInstances[i].GetComponent<CardBehaviour>();
                if (card.GetSpriteName() == winnerName)
                {
                    Correct();
                    break;
                }
            }
            // The last match of a round waits six seconds, longer than the win animation of about
            // 5.2 s, before building the next round.
            if (numberOfObjectivesLeft == 0)
            {
                StartCoroutine(CallNextLevel());
            }
        }
        else
        {
            Incorrect();
        }
    }

    public IEnumerator StartRound()
    {
        // Disables the box so it cannot start another round during the 1.7-second intro.
        box.GetComponent<Button>().interactable = false;
        this.blocker.gameObject.SetActive(true);
        smoke.SetActive(true);

        yield return new WaitForSeconds(1.7f);

        NextLevel();
        finalElements.SetActive(true);
        initialElements.SetActive(false);

        background.transform.localScale = new Vector3(1.2f, 1, 1);

        StartCoroutine(InitialBlocker());
    }

    public void NextLevel()
    {
        // With numberOfRounds 3, rounds are built while roundNumber is 0, 1 and 2; the fourth call
        // marks the game completed and calls Finish.
        if (this.roundNumber == this.numberOfRounds)
        {
            this.m_completed = true;
            Finish();
        }
        else
        {
            SetupNewRound();
        }
    }

    void SetupNewRound()
    {
        // Old cards are cleared first, so cardsInstances holds only this round's cards.
        cardsInstances.Clear();
        topContainer.DestroyChilds();
        bottomContainer.DestroyChilds();

        // Each round adds one pair; with initialNumberOfPairs 2, rounds 0, 1 and 2 get 4, 6 and 8
        // cards.
        numberOfCards = (roundNumber + initialNumberOfPairs) * 2;
        numberOfObjectivesLeft = numberOfCards / 2;
        CreateCards(numberOfCards);

        roundNumber++;
    }

    IEnumerator CallNextLevel()
    {
        yield return new WaitForSeconds(6f);
        NextLevel();
    }

    public void OnClickBox()
    {
        StartCoroutine(StartRound());
    }

    //Animations

    public void Correct()
    {
        CorrectCardAnimation();
        StartTouchTimer(5f);
    }

    public void Incorrect()
    {
        IncorrectCardAnimation();
        StartTouchTimer(3f);
    }

    void OnTouchCard()
    {
        StartTouchTimer(3f);
    }

    private void CorrectCardAnimation()
    {
        winContainer.SetActive(true);

        // Reparenting to winContainer takes the matched pair out of the rows.
        m_firstCard.gameObject.transform.SetParent(winContainer.transform);
        m_secondCard.gameObject.transform.SetParent(winContainer.transform);

        RotateCorrectCard(m_firstCard, false);
        RotateCorrectCard(m_secondCard, true);
    }

    /// <summary>
    /// After 2 s the card grows to 1.2 while straightening and showing its outline, then moves to
    /// (100, 500) while shrinking to 0.3. Only the card passed with reset true clears the picks,
    /// once per pair, after both animations have run.
    /// </summary>
    private void RotateCorrectCard(CardBehaviour cardBehaviour, bool reset)
    {
        Sequence correctCardSequence = DOTween.Sequence();

        TweenCallback onComplete = () => {
            cardBehaviour.gameObject.SetActive(true);
            if (reset)
            {
                ResetPicks();
            }
        };

        Tween scale = cardBehaviour.gameObject.transform.DOScale(Vector3.one * 1.2f, 2).SetEase(Ease.OutQuint).OnStart(() => {
            cardBehaviour.gameObject.transform.DOLocalRotate(Vector3.zero, 1.5f);
            cardBehaviour.outline.gameObject.SetActive(true);

        });
        Tween move = cardBehaviour.gameObject.transform.DOLocalMove(new Vector3(100, 500, 0), 1.2f).SetEase(Ease.InQuart);

        Tween scaleAndReset = cardBehaviour.gameObject.transform.DOScale(Vector3.one * 0.3f, 1).OnComplete(onComplete);

        // The scale tween spans 2 to 4 s, Append starts the move at 4 s, and Join runs the shrink
        // alongside it.
        correctCardSequence.Insert(2f, scale);
        correctCardSequence.Append(move);
        correctCardSequence.Join(scaleAndReset);
    }

    private void IncorrectCardAnimation()
    {
        RotateIncorrectCard(m_firstCard.gameObject.transform, false);
        RotateIncorrectCard(m_secondCard.gameObject.transform, true);
    }

    /// <summary>
    /// Flips a wrongly picked card back after 2 s: it turns edge-on while growing, both backs are
    /// shown, then it rotates back and returns to scale 1.
    /// </summary>
    private void RotateIncorrectCard(Transform cardTransform, bool reset)
    {
        Vector3 aux = cardTransform.localEulerAngles;

        Sequence incorrectCardSequence = DOTween.Sequence();

        // Acts on both picked cards, so each of the two sequences turns both backs on.
        TweenCallback swapReverse = () => {
            m_firstCard.reverse.gameObject.SetActive(true);
            m_secondCard.reverse.gameObject.SetActive(true);
        };

        TweenCallback onComplete = () => {
            if (reset)
            {
                ResetPicks();
            }
        };

        Tween firstHalf = cardTransform.DOLocalRotate(new Vector3(90, 0, aux.z), 0.5f).SetEase(Ease.InCirc);
        Tween firstHalfAnim = cardTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).OnComplete(swapReverse);

        Tween secondHalf = cardTransform.DOLocalRotate(new Vector3(0, 0, aux.z), 0.5f).SetEase(Ease.OutCirc);
        Tween secondHalfAnim = cardTransform.DOScale(new Vector3(1, 1, 1), 0.5f).OnComplete(onComplete);

        incorrectCardSequence.Insert(2f, firstHalf);
        incorrectCardSequence.Join(firstHalfAnim);
        incorrectCardSequence.Append(secondHalf);
        incorrectCardSequence.Join(secondHalfAnim);
    }
}
