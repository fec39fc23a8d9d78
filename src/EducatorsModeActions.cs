/*
 * Passes button and scroll events from the educators home screen to the EducatorsModeController
 * held in controller, one call per handler. controller is hidden in the Inspector and must be
 * assigned before any handler runs.
 */
using UnityEngine;

public class EducatorsModeActions : MonoBehaviour
{
    [HideInInspector]
    public EducatorsModeController controller;

    public void OnClickForParents ()
    {
        // OpenForParents gets true when the user is not in the REMOVE_PARENTAL_CONTROL_KIDSMODE
        // experiment, and false when they are.
        controller.OpenForParents(!ExperimentMgr.GetInstance().inExperiment(ExperimentMgr.REMOVE_PARENTAL_CONTROL_KIDSMODE));
    }

    public void OnClickFavorites()
    {
        controller.ShowFavorites();
    }
    public void OnCloseFavorites ()
    {
        controller.HideFavorites ();
    }
    public void OnClickKidsMode()
    {
        controller.OpenKidsMode();
    }
    public void OnClickDownloaderMgr()
    {
        controller.OpenDownloaderMgr();
    }
    public void OnTopicScrollDragBegin()
    {
        controller.OnTopicScrollDragBegin();
    }
    public void OnClickLkLive ()
    {
        controller.OnClickLkLive();
    }
}
