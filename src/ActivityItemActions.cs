/*
 * Forwards the activity item's click, favorite and download handlers to its controller, which must
 * be assigned before any click.
 */
using UnityEngine;

public class ActivityItemActions : MonoBehaviour
{
    [HideInInspector]
    public ActivityItemController controller;

    public void ON_ACTIVITY_CLICK()
    {
        controller.Run();
    }

    public void ON_FAVORITE_CLICK()
    {
        controller.OnFavoriteClick();
    }

    public void ON_DOWNLOAD_CLICK()
    {
        controller.Download();
    }
}
