/*
 * Runs a picture-choice minigame in which the player taps the piece matching the current
 * objective's word. SetupMinigame binds each lesson element to the piece at the same index,
 * downloads its image and audio, and spawns a random enabled animal. StartRound picks the target
 * piece. CheckPiece sends taps to Correct or Incorrect, which animate the tapped piece. The hints
 * point at or pulse the target. Update keeps the animal's tint alpha in step with the main canvas
 * group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Belsadex.Bravetor.Core.Audio;

public class PuzzleTest : MinigameTest
{
 
    [System.Serializable]
    public class Piece
    {
        [ReadOnly]
        public string word;
        public Image image;
        public CanvasGroup canvasGroup;
        public Button button;
        [ReadOnly]
        public Vector3 originalPosition;
    }

    #region EDITOR

    public Piece[] pieces;
    public GameObject correctParticles;
    [EnumFlag]
    public Animal animalsAvailable;
    public Transform animalParent;

    [Header("Visual Hint")]
    public RectTransform handTransform;
    #endregion

    private Coroutine m_easyHintCoroutine;
    private FTRuntime.SwfClipController m_animationController;
    private GameObject m_animalPrefab;
    private Piece m_pieceToTouch;

    private Piece m_correctPiece;
    private Piece m_lastPieceTouched;

    public void ON_CLICK_PIECE(string word)
    {
        CheckPiece(word);
    }

    public override void Update()
    {
        base.Update();
        // Copies the canvas group's alpha into the clip tint each frame, so the animal fades with
        // the UI. It needs SetAnimation to have run.
        Color auxColor = m_animationController.clip.tint;
        auxColor.a = mainCanvasGroup.alpha;
        m_animationController.clip.tint = auxColor;
    }

    public override void SetupMinigame()
    {
        //RESET STATE
        handTransform.gameObject.SetActive(false);

        // Loops over elements, so pieces needs at least as many entries as there are elements.
        for (int i = 0; i < elements.Count; i++)
        {
            //initialize the current piece index
            int pieceIndex = i;

            //Examples of how to find an element from the lesson
            Belsadex.Bravetor.Model.Word word = elements[pieceIndex].word;

            pieces[pieceIndex].word = word.name;
            pieces[pieceIndex].originalPosition = pieces[pieceIndex].image.rectTransform.anchoredPosition;

            // Passes the word rather than the piece, so CheckPiece finds the piece again by name.
            pieces[pieceIndex].button.onClick.AddListener(() => { ON_CLICK_PIECE(word.name); });

            //get the image and audio from their urls and assign them to the piece
            ResourcesMgr.instance.LoadFromURL(word.imageURL, DownloaderMgr.TypeResource.IMAGE, (DownloadableObject obj) => { pieces[pieceIndex].image.sprite = obj.GetSprite(); }, false);

            // The audio is stored on the element, not on the piece, wrapped in an AudioSetup built
            // around the downloaded clip.
            ResourcesMgr.instance.LoadFromURL(word.audioURL, DownloaderMgr.TypeResource.SOUND, (DownloadableObject obj) => 
            {
                AudioClip clip = obj.GetAudioClip();
                AudioSetup audioSetup = new AudioSetup(string.Empty, "Word", ".wav", AudioCategory.voice);
                audioSetup.SetClip(clip);
                elements[pieceIndex].wordAudio = audioSetup;

            }, false);


        }

        //set the animation controller of the animal
        SetAnimation();
    }

    public override void StartRound()
    {
        base.StartRound();
        // The target is looked up by word name, so names must be unique among pieces.
        m_pieceToTouch = GetPiece(currentObjective.element.word.name);

        // Cleared so the next tap sets it fresh.
        m_lastPieceTouched = null;
    }

    public override void Correct(bool startRound)
    {
        base.Correct(startRound);

        //kill the shake tween if it is still running
        DOTween.Kill("Incorrect_" + m_lastPieceTouched.word, false);

        handTransform.gameObject.SetActive(false);

        GameObject particles = Instantiate(correctParticles);

        // The particles spawn at the piece, which then shrinks and spins two turns over 1 s. Its
        // fade starts at 0.8 s, so the next round begins about 1.8 s after the tap.
        particles.transform.position = m_correctPiece.canvasGroup.transform.position;

        m_correctPiece.canvasGroup.transform.DOScale(new Vector3(0, 0, 1), 1f);
        m_correctPiece.canvasGroup.transform.DORotate(new Vector3(0, 0, 720f), 1f, RotateMode.WorldAxisAdd);
        DOTween.To(
                    () => { return m_correctPiece.canvasGroup.alpha; },
                    x => { m_correctPiece.canvasGroup.alpha = x; },
                    0,
                    1f)
                    .SetDelay(0.8f)
                    .OnComplete(() => 
                    {
                        // Stops the now invisible piece from catching later taps.
                        m_correctPiece.canvasGroup.blocksRaycasts = false;
                        StartRound();
                    });

    }

    public override void Incorrect()
    {
        base.Incorrect();

        //same thing than in correct
        DOTween.Kill("Incorrect_" + m_lastPieceTouched.word, false);

        //need to use a variable 
        TweenCallback tween = () =>
        {
            m_lastPieceTouched.image.rectTransform.DOAnchorPos(m_lastPieceTouched.originalPosition, .2f);
        };

        // The id built from the word is what the Kill calls above look for.
        m_lastPieceTouched.image.rectTransform.DOShakeAnchorPos(1, 20, 10, 20f, false).SetId("Incorrect_" + m_lastPieceTouched.word).OnComplete(tween).OnKill(tween) ;
    }

    public override void EasyHint()
    {
        // The running hint is stopped first so two requests don't interleave the hand's show and
        // hide.
        if (m_easyHintCoroutine != null)
        {
            StopCoroutine(m_easyHintCoroutine);
        }
        m_easyHintCoroutine = StartCoroutine(EasyHintCoroutine());
    }
    private IEnumerator EasyHintCoroutine()
    {
        // Positioned once. The hand then blinks twice, shown for 1.5 s and hidden for 1 s, about 5
        // s in all.
        handTransform.position = m_pieceToTouch.image.rectTransform.position;
        for (int i = 0; i < 2; i++)
        {
            handTransform.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.5f);

            handTransform.gameObject.SetActive(false);

            yield return new WaitForSeconds(1f);
        }

    }

    public override void MediumHint()
    {
        Sequence seq = DOTween.Sequence();

        // Pulses the target to 110% and back to normal size. HardHint below does the same.
        Tween tween = m_pieceToTouch.image.rectTransform.DOScale(new Vector3(1.1f, 1.1f, 1), .5f);
        Tween tween2 = m_pieceToTouch.image.rectTransform.DOScale(Vector3.one, .5f).SetDelay(.5f);

        seq.Append(tween);
        seq.Append(tween2);

        seq.Play();
    }
    public override void HardHint()
    {
        Sequence seq = DOTween.Sequence();

        Tween tween = m_pieceToTouch.image.rectTransform.DOScale(new Vector3(1.1f, 1.1f, 1), .5f);
        Tween tween2 = m_pieceToTouch.image.rectTransform.DOScale(Vector3.one, .5f).SetDelay(.5f);

        seq.Append(tween);
        seq.Append(tween2);

        seq.Play();
    }

    public override void Finish()
    {
        base.Finish();
        //just tell the animation controller to play the happy dance froom the animal
        m_animationController.Play("HAPPY");
    }

    private void SetAnimation()
    {
        List<Animal> animalList = new List<Animal>();
        // GetValues lists every defined member, and IsSet keeps those enabled in the flags field.
        Animal[] animals = (Animal[])System.Enum.GetValues(typeof(Animal));

        foreach (Animal animal in animals)
        {
            if (animalsAvailable.IsSet(animal))
            {
                animalList.Add(animal);
            }
        }

        animalList.Shuffle();

        // At least one animal must be enabled, since the first entry of the shuffled list is
        // taken.
        animalSelected = animalList[0];

        // The enum name serves as both folder and asset name.
        m_animalPrefab = Resources.Load<GameObject>("Animations/" + animalSelected + "/" + animalSelected);
        m_animalPrefab = Instantiate(m_animalPrefab);
        m_animalPrefab.transform.SetParent(animalParent, false);

        // Looked up among the instance's children; Update and Finish both use it.
        m_animationController = m_animalPrefab.GetComponentInChildren<FTRuntime.SwfClipController>();
    }
    private void CheckPiece(string word)
    {
        if (!interactable) { return; }


        // On a match, both fields point to the same piece, since Correct uses one for the kill and
        // the other for the effects.
        if (word == currentObjective.element.word.name)
        {
            m_lastPieceTouched = GetPiece(word);
            m_correctPiece = GetPiece(word);

            Correct(false);
        }
        else
        {
            m_lastPieceTouched = GetPiece(word);

            Incorrect();
        }
    }
    private Piece GetPiece(string word)
    {
        // Returns a new empty Piece when nothing matches, and the last match when several pieces
        // share a word.
        Piece auxPiece = new Piece();
        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].word == word)
            {
                auxPiece = pieces[i];
            }
        }

        return auxPiece;
    }
}
