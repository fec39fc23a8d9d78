/*
 * Button and pointer handlers that forward UI events to the KidsModeController and its video
 * player.
 */
using UnityEngine;


public class KidsModeActions : MonoBehaviour
{
    public KidsModeController controller;

    public void OnClickParents()
    {
        controller.GoToEducatorsMode();
    }

    public void OnClickPrevious()
    {
        controller.SelectPreviousActivity(true);
    }

    public void OnClickPreview()
    {
        controller.RunActivity(false);
    }

    public void OnClickPremium()
    {
        controller.ShowPremiumScreen();
    }

    public void OnClickNext()
    {
        controller.SelectNextActivity(true, true);
    }

    public void OnClickPlayVideo()
    {
        controller.kidsVideo.TogglePlayMode();
    }

    public void OnBeginDragSeekVideo()
    {
        controller.kidsVideo.Pause();
    }

    /// <summary>
    /// Pointer down and drag start both pause the video, and releasing the pointer restarts
    /// playback from the chosen seek position.
    /// </summary>
    public void OnPointerDownSeekVideo()
    {
        controller.kidsVideo.Pause();
    }

    public void OnPointerUpSeekVideo()
    {
        controller.kidsVideo.PlayVideoAtSeek(true);
    }
}
