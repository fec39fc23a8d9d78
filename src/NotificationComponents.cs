/*
 * On Awake it hands both actions and controller a reference to itself.
 */
using UnityEngine;

public class NotificationComponents : MonoBehaviour
{
    public NotificationActions actions;
    public NotificationController controller;

    private void Awake()
    {
        actions.components = this;
        controller.components = this;
    }
}
