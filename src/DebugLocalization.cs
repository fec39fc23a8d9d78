/*
 * Debug page that reloads localization and overlays each visible localized Text with its key.
 * RefreshLanguage downloads the localization file and polls, once per frame, a flag that the
 * download callback sets. It then calls Refresh on every UILocalization. The downloading flag
 * keeps both click handlers from starting a second run. DrawLabels clones localized Text objects
 * into labels, and ClearLabels destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DebugLocalization : MonoBehaviour
{
    // Variables
    public InputField isoCodeInput;

    // Privates
    private bool downloading = false;
    /// <summary>
    /// Holds the callback's success result until the coroutine reads it, then is reset to false.
    /// </summary>
    private bool localizationDownloaded = false;

    /// <summary>
    /// Clones made by DrawLabels; emptied only by ClearLabels.
    /// </summary>
    private List<GameObject> labels = new List<GameObject>();



    #region Events

    public void OnRefreshLanguageClick()
    {
        if (downloading) return;

        StartCoroutine(RefreshLanguage());
    }

    public void OnChangeLanguageClick()
    {
        if (downloading) return;

        Localization.deviceISOCode = isoCodeInput.text;

        StartCoroutine(RefreshLanguage());
    }

    public void OnDrawLabelsClick()
    {
        // Clearing first keeps repeated draws from stacking duplicate labels.
        ClearLabels();

        DrawLabels();
    }

    public void OnClearLabelsClick()
    {
        ClearLabels();
    }

    #endregion


    #region Utils

    IEnumerator RefreshLanguage()
    {
        downloading = true;

        // Download localization file
        bool downloadFinished = false;
        // Both flags are set inside the callback; only the success value is kept, and the text and
        // errors are ignored.
        LocalizationJSONReader.getInstance().DownloadFile(delegate (bool success, string txt, int[] errors)
        {
            localizationDownloaded = success;
            downloadFinished = true;
        }, true);
        // Waits one frame at a time until the download reports a result; on failure the refresh is
        // skipped and downloading is cleared.
        while (!downloadFinished)
        {
            yield return 0;
        }
        if (!localizationDownloaded)
        {
            downloading = false;
            yield break;
        }
        localizationDownloaded = false;

        // Refresh all Localizations
        UILocalization[] localizationComponents = Resources.FindObjectsOfTypeAll<UILocalization>();
        // FindObjectsOfTypeAll also returns inactive UILocalization objects, so hidden texts are
        // refreshed too.
        for (int i = 0; i < localizationComponents.Length; i++)
        {
            localizationComponents[i].Refresh();
        }

        downloading = false;
    }

    void DrawLabels()
    {
        // Search for all Localization components
        UILocalization[] localizations = Resources.FindObjectsOfTypeAll<UILocalization>();
        for (int i = 0; i < localizations.Length; i++)
        {
            Text text = localizations[i].GetComponent<Text>();
            // Only objects active in the hierarchy that also have a Text get a label.
            if (localizations[i].gameObject.activeInHierarchy && text != null)
            {
                // Clone object
                GameObject clone = GameObject.Instantiate(localizations[i].gameObject);
                // Parented to the original, so the label moves and disappears with it; false keeps
                // local values, and the next line then places it 10 units lower in world space.
                clone.transform.SetParent(localizations[i].transform, false);
                clone.transform.position = new Vector2(localizations[i].transform.position.x, localizations[i].transform.position.y - 10f);

                // Desconstruct to access it's elements
                Destroy(clone.GetComponent<UILocalization>());
                // Removing the copied UILocalization keeps the clone from re-translating its text,
                // so it shows the raw key in black with best-fit text up to size 20.
                Text cloneText = clone.GetComponent<Text>();
                cloneText.horizontalOverflow = HorizontalWrapMode.Wrap;
                cloneText.resizeTextForBestFit = true;
                cloneText.resizeTextMaxSize = 20;
                cloneText.color = Color.black;

                // Set all data
                cloneText.text = localizations[i].key;
                cloneText.font = DebugMode.instance.debugFont;

                labels.Add(clone);
            }
        }
    }

    void ClearLabels()
    {
        // Destroy takes effect at frame end, while the list is cleared at once.
        for (int i = 0; i < labels.Count; i++)
        {
            Destroy(labels[i].gameObject);
        }
        labels.Clear();
    }

    #endregion
}
