/*
 * Button targets for the disk manager screen: back closes it through the static Close, and the
 * other two forward to the controller, which links itself in Setup.
 */
using UnityEngine;

public class DiskMgrActions : MonoBehaviour
{
    #region Attributes

    [HideInInspector]
    public DiskMgrController controller;

    #endregion


    #region Events Actions

    public void GO_BACK()
    {
        DiskMgrController.Close();
    }

    public void DELETE_ALL_CONTENT()
    {
        controller.DeleteAllContent();
    }

    public void CLOSE_DIALOG(bool result)
    {
        controller.CloseDialog(result);
    }

    #endregion
}
