/*
 * Debug page for the current user: it shows and toggles the subscribed flag on the user object and
 * logs out. Logout calls FBManager.Logout, drops the API cookie and session, wipes PlayerPrefs,
 * stops all audio, destroys the Home controller and loads the Onboarding scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugProfile : MonoBehaviour
{

    public GameObject ButtonSubscribed;
    public GameObject ButtonUnlockLessons;

    private User user;

    public void Refresh()
    {
        user = RalrezoManager.GetInstance().user;
        bool subscribed = false;
        string text = "There is no user";
        // With no user, the label says so and subscribed stays false.
        if (user != null)
        {
            subscribed = user.Subscribed;
            text = "User Subscribed: " + subscribed;
        }
        ButtonSubscribed.GetComponent<Text>().text = text;
    }

    public void OnLogoutClick()
    {
        Logout();
    }

    private void Logout()
    {
        FBManager.Logout();
        RalrezoAPI.getInstance().deleteCookie();
        RalrezoManager.GetInstance().stopSession();
        PlayerPrefs.DeleteAll();

        Belsadex.Bravetor.Core.Audio.AudioEngine.StopAll();
        UIMgr.GetInstance().GetController<IHome>().Destroy();
        PlayerPrefs.DeleteKey("APP_STATE");
        PlayerPrefs.DeleteKey("APP_STATE_CHANGE_TS");
        // The scene load comes last, after every session and storage step.
        SceneManager.LoadScene("Onboarding");

    }


    public void OnSubscribeClick()
    {
        user = RalrezoManager.GetInstance().user;
        string text = "There is no user";
        if (user != null)
        {
            // Toggles the flag on the manager's user and shows the new value; nothing else is
            // called.
            user.Subscribed = !user.Subscribed;
            text = "User Subscribed: " + user.Subscribed;
        }
        ButtonSubscribed.GetComponent<Text>().text = text;
    }

}
