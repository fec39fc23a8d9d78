/*
 * Loads the scene named "downloader" whenever click is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadDownloader : MonoBehaviour
{
    public void click()
    {
        SceneManager.LoadScene("downloader");
    }
}
