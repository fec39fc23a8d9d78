/*
 * Receives UI events for one disk item and forwards deletion to the DiskItemController, which
 * links itself here in its Setup.
 */
using UnityEngine;

public class DiskItemActions : MonoBehaviour
{
    #region Attributes

    [HideInInspector]
    public DiskItemController controller;

    #endregion


    #region Events Actions

    public void DELETE_ITEM()
    {
        controller.DeleteItem();
    }

    #endregion
}
