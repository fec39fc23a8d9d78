/*
 * Hosts a letter-tracing activity. Start instantiates the recognition prefab under this object,
 * starts recognition with the bundle named by the activity's letter, and subscribes to static
 * recognition and animation events. Those events drive the screen: finished segments trigger a
 * celebration, touch animations hide the hand and reveal Next, a timeout shows the hand again, and
 * a finished recognition animation exits. Exit records completion, leaves the game and
 * unsubscribes every handler.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Belsadex.Bravetor.Core.Audio;

public class NewTraceable : MonoBehaviour
{
    public GameObject    RecognitionPrefab;
    public GameObject    NextButton;
    public GameObject    Hand;
    public Text          wordLabel;
    public ParticleSystem CelebrationParticles;

    private LetterRecognitionController     m_recognitionController;
    private AssetBundle                     m_letterBundle;
    private ActivityTraceable               m_activity;
    private bool                            m_letterCompleted;

    #region Start
    void Start()
    {
        GameObject go                   = UnityEngine.Object.Instantiate(this.RecognitionPrefab);
        this.m_recognitionController    = go.GetComponent<LetterRecognitionController>();
        // Parents the recognition controller to this object so it sits in this screen's hierarchy.
        this.m_recognitionController.transform.parent = this.transform;

        this.m_activity                 = (ActivityTraceable) AppController.GetInstance().CurrentActivity;
        this.m_letterBundle             = ResourcesMgr.instance.GetBundle(this.m_activity.Letter);
        this.m_recognitionController.StartRecognition(this.m_letterBundle);
        // These events are static, so each handler added here must be removed in Exit, or it stays
        // attached after this object is gone.
        LetterRecognitionController.OnEndRecognitionSegments    += StartAnimation;
        LetterRecognitionController.OnEndRecognitionAnimation   += Exit;
        LetterAnimationController.OnBeginAnimation              += HideHand;
        LetterAnimationController.OnEndAnimation                += ShowNextButton;
        LetterAnimationController.OnTimeout                     += ShowHand;

        this.SetLetterTranslation();

        // Next stays hidden until the "TOUCH" animation ends.
        this.NextButton.SetActive(false);

        AppController.AddBack(this.Exit);
    }
    #endregion

    #region Private Interface
    private void Next()
    {
        this.Exit();
    }
    /// <summary>
    /// Also reached from the recognition end event and the back action; it writes the completion
    /// flag for the activity before exiting.
    /// </summary>
    void Exit()
    {     
        ActivityRuntimeData.instance.completed = this.m_letterCompleted;
        AppController.RemoveBack(this.Exit);
        AppController.GetInstance().ExitGame( true );
        
        LetterRecognitionController.OnEndRecognitionSegments    -= StartAnimation;
        LetterRecognitionController.OnEndRecognitionAnimation   -= Exit;
        LetterAnimationController.OnBeginAnimation              -= HideHand;
        LetterAnimationController.OnEndAnimation                -= ShowNextButton;
        LetterAnimationController.OnTimeout                     -= ShowHand;
    }
    private void SetLetterTranslation()
    {
        // Without a word key, the label keeps its existing text but is still shown.
        if (!string.IsNullOrEmpty(this.m_activity.WordKey) )
        {
            this.wordLabel.text = Localization.GetText( this.m_activity.WordKey );
        }
        this.wordLabel.enabled = true;
    }

    private void PlayWordSound()
    {
        m_recognitionController.PlayWordSound();
    }

    private void StartAnimation()
    {
        AudioEngine.Sound("Home/Gift", "Gift", string.Empty).Play(true);
        this.CelebrationParticles.Play();
    }

    /// <summary>
    /// Only the "TOUCH" clip reveals Next; other clips are ignored.
    /// </summary>
    private void ShowNextButton(string clipName)
    {
        if (clipName == "TOUCH")
        {
            this.NextButton.SetActive(true);
        }
    }
    private void ShowHand()
    {
        this.Hand.SetActive(true);
    }
    /// <summary>
    /// Only the "TOUCH" clip hides the hand; a timeout shows it again through ShowHand.
    /// </summary>
    private void HideHand(string clipName)
    {
        if (clipName == "TOUCH")
        {
            this.Hand.SetActive(false);
        }
    }

    #endregion

    #region Callbacks

    public void ON_CLICK_BACK()
    {
        this.Exit();
    }

    public void ON_CLICK_NEXT()
    {
        this.Next();
    }

    public void ON_PLAY_SOUND()
    {
        this.PlayWordSound();
    }

    #endregion
}
