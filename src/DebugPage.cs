/*
 * Tags a debug panel with its Page and, on refresh, sends Refresh to its linked component,
 * ignoring a missing receiver.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPage : MonoBehaviour
{
    public DebugMode.Page page;
    public GameObject component;

    public void RefreshComponent()
    {
        if (component != null)
        {
            component.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }
}
