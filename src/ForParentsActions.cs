/*
 * Turns clicks on the For Parents menu into ForParentsController calls, mostly OpenSubScreen with
 * one SubScreen value. controller is hidden in the Inspector and is set by
 * ForParentsController.SetVariables in Awake, so these handlers work only once that controller has
 * awoken.
 */
using UnityEngine;

public class ForParentsActions : MonoBehaviour
{
    [HideInInspector]
    public ForParentsController controller;

    public void OnClickStudentProfile()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.StudentProfile);
    }

    public void OnClickProgressReports()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.ProgressReports);
    }

    public void OnClickOfflineMode()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.OfflineMode);
    }

    public void OnClickLearningGears()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.LearningGears);
    }

    public void OnClickStudyPlan()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.StudyPlan);
    }

    public void OnClickOurMethod()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.OurMethod);
    }

    public void OnClickHelpSupport()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.HelpSupport);
    }

    public void OnClickRateUs()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.RateUs);
    }

    public void OnClickPremium()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.Premium);
    }

    public void OnClickInviteFriend()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.InviteFriend);
    }

    public void OnClickBravetorLive()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.BravetorLive);
    }

    public void OnClickPrintables()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.Printables);
    }

    /// <summary>
    /// Exit calls the static Close rather than going through controller, which unloads the whole
    /// additive ForParents scene and returns to Home.
    /// </summary>
    public void OnClickExit()
    {
        ForParentsController.Close();
    }

    /// <summary>
    /// Does not open a sub-screen or change subscreen; it starts the Galrotro cancellation
    /// confirmation directly.
    /// </summary>
    public void OnClickGalrotroManagement()
    {
        controller.CancelGalrotro();
    }

    public void OnClickManageSubscription()
    {
        controller.OpenSubScreen(ForParentsController.SubScreen.ManageSubscription);
    }
}
