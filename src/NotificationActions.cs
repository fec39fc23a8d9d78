/*
 * Forwards the popup's three answer buttons to the controller through the shared components
 * reference, which NotificationComponents sets in Awake.
 */
using UnityEngine;

public class NotificationActions : MonoBehaviour
{
    [HideInInspector]
    public NotificationComponents components;

    public void Action_Select_Yes()
    {
        components.controller.SelectYes();
    }

    public void Action_Select_Later()
    {
        components.controller.SelectLater();
    }

    public void Action_Select_No()
    {
        components.controller.SelectNo();
    }
}
