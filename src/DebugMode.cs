/*
 * Singleton debug overlay that survives scene loads only when showDebugMode is set; otherwise it
 * removes itself at once. Awake labels the environment and wires debugButton to Open. Open and
 * Close then swap that listener for each other, so one button toggles the panel, freezing time on
 * open and restoring it on close. ChangePage shows the DebugPage child that matches a Page and
 * asks it to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMode : MonoBehaviour
{
    /// <summary>
    /// Must be true before this object's Awake runs; when false, the overlay deletes itself.
    /// </summary>
    public static bool showDebugMode = false;
    public enum Page { Localization, Profile, App, Test };

    public static DebugMode instance;

    public Text environmentText;

    public Canvas debugParent;
    public Transform pagesParent;
    public Button debugButton;
    public Font debugFont;

    /// <summary>
    /// Kept across Open calls, so reopening returns to the last page; starts on Profile.
    /// </summary>
    private Page page = Page.Profile;

    #region Main

    void Awake()
    {
        if (showDebugMode)
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                // A second copy is destroyed, so the first instance is kept.
                Destroy(this.gameObject);
            }
        }
        else
        {
            // The immediate destroy and return skip all of the setup below.
            DestroyImmediate(this.gameObject);
            return;
        }

        // Set environment
        switch (Config.GetEnvironmentMode())
        {
            case Config.EnvironmentMode.Production:
                environmentText.text = "Production";
                break;
            case Config.EnvironmentMode.PreProduction:
                environmentText.text = "PreProduction";
                break;
            case Config.EnvironmentMode.Development:
                environmentText.text = "Dev";
                break;
            case Config.EnvironmentMode.Local:
                environmentText.text = "Local";
                break;
            // Any other mode leaves environmentText unchanged.
            default:
                break;
        }


        debugButton.onClick.RemoveAllListeners();
        debugButton.onClick.AddListener(delegate
        {
            Open();
        });
    }

    #endregion


    #region Utils

    public void Open()
    {
        // Activate parent container
        debugParent.enabled = true;

        // Swap button listeners
        debugButton.onClick.RemoveAllListeners();
        debugButton.onClick.AddListener(delegate
        {
            Close();
        });

        // Stop game thread
        Time.timeScale = float.Epsilon;

        // Change page
        ChangePage(page);
    }

    public void Close()
    {
        // Desactivate parent container
        debugParent.enabled = false;

        // Swap button listeners
        debugButton.onClick.RemoveAllListeners();
        debugButton.onClick.AddListener(delegate
        {
            Open();
        });

        // Restore game thread
        Time.timeScale = 1;
    }

    public void ChangePage(Page pageName)
    {
        // Update current page
        page = pageName;

        // Iterate all debug components
        for (int i = 0; i < pagesParent.childCount; i++)
        {
            // Each child of pagesParent is expected to carry a DebugPage; a child without one
            // would make the next line throw.
            DebugPage debugPage = pagesParent.GetChild(i).GetComponent<DebugPage>();
            if (debugPage.page == page)
            {
                // Activate current page panel
                debugPage.gameObject.SetActive(true);
                // Only the page being shown is refreshed.
                debugPage.RefreshComponent();
            }
            else
            {
                // Desactivate all other debug panels
                debugPage.gameObject.SetActive(false);
            }
        }
    }

    #endregion
}
