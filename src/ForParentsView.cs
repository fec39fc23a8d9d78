/*
 * Turns rendering of the For Parents main canvas on or off through the controller's components.
 * controller is set by ForParentsController.SetVariables.
 */
using UnityEngine;

public class ForParentsView : MonoBehaviour
{
    [HideInInspector]
    public ForParentsController controller;

    public void EnableRender()
    {
        controller.components.canvasMain.enabled = true;
    }

    public void DisableRender()
    {
        controller.components.canvasMain.enabled = false;
    }
}
