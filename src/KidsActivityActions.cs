/*
 * Forwards an activity tile click to its controller as a user action.
 */
using UnityEngine;


public class KidsActivityActions : MonoBehaviour
{
    [HideInInspector]
    public KidsActivityController controller;


    public void ON_ACTIVITY_CLICK()
    {
        controller.Run(true);
    }
}
