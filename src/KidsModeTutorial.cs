/*
 * Shows a skip button while the first-run tutorial runs, hidden at Awake, on start and hidden
 * again when it is skipped or finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class KidsModeTutorial : MonoBehaviour
{
	[Header("Scripts")]
	public KidsModeController controller;
    public Button skipButton;

    private void Awake()
    {
        skipButton.gameObject.SetActive(false);
    }

    public void ON_CLICK_SKIP()
    {
        SkipTutorial();
    }

    public void StartTutorial()
    {
        TutorialMgr.GetInstance().StartTutorial();
        // OnFinish covers the tutorial ending by itself; SkipTutorial hides the button directly
        // after stopping.
        TutorialMgr.GetInstance().OnFinish += HideSkipButton;

        ShowSkipButton();
    }

    private void SkipTutorial()
    {
        TutorialMgr.GetInstance().StopTutorial();

        HideSkipButton();
    }

    private void ShowSkipButton()
    {
        skipButton.gameObject.SetActive(true);
    }

    private void HideSkipButton()
    {
        skipButton.gameObject.SetActive(false);
    }
}
