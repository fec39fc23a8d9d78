/*
 * Models an activity whose content lives in downloadable bundles plus waiting-screen icons and
 * sounds. FillActivity builds Bundle objects tagged with this activity's ID. CreateBatch gathers
 * the icons, sounds, bundles and optional preview video into one download, and PlayActivity loads
 * the loading-screen scene after creating runtime data.
 */
using Belsadex.Bravetor.Model;
using System.Collections.Generic;

public class ActivityWithBundle : ActivityInterface
{
    protected List<Bundle> _bundles;
    private string[] _waitingScreenSounds;
    private string[] _waitingScreenIcons;
    private string[] _waitingScreenWords;

    public List<Bundle> Bundles { get { return _bundles; } }
    public string[] WaitingScreenSounds { get { return _waitingScreenSounds; } }
    public string[] WaitingScreenIcons { get { return _waitingScreenIcons; } }
    public string[] WaitingScreenWords { get { return _waitingScreenWords; } }
    
    public ActivityWithBundle(CategoryMgr mngr) : base(mngr) {}

    protected override void FillActivity(JSON js)
    {
        _bundles = new List<Bundle>();
        JSON[] jsonBundles = js.ToArray<JSON>("bundles");
        for (int i = 0; i < jsonBundles.Length; i++)
        {
            // Relies on ID having been set by the base Fill before FillActivity runs.
            Bundle b = new Belsadex.Bravetor.Model.Bundle( ID, jsonBundles[i] );
            _bundles.Add(b);
        }
        _waitingScreenSounds = js.ToArray<string>("waiting_screen_sounds");
        _waitingScreenIcons = js.ToArray<string>("waiting_screen_icons");
        _waitingScreenWords = js.ToArray<string>("waiting_screen_words");
    }

    public override void PlayActivity()
    {
        ActivityRuntimeData.Create();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScreen");
    }

    public override ResourcesMgr.BatchObject CreateBatch()
    {
        ResourcesMgr.BatchObject batch = ResourcesMgr.instance.CreateBatch();
        // The preview URL is read when the batch is first built, which happens after Fill because
        // GetBatch builds lazily.
        batch.AddURLs(WaitingScreenIcons, DownloaderMgr.TypeResource.IMAGE);
        batch.AddURLs(WaitingScreenSounds, DownloaderMgr.TypeResource.SOUND);
        batch.AddBundles(Bundles);
        if (!string.IsNullOrEmpty(_previewURL))
        {
            batch.AddURL(_previewURL, DownloaderMgr.TypeResource.VIDEO); // Adds the preview of the activity to download, needed for it to start playing the video
        }

        return batch;
    }

    /// <summary>
    /// Matches by exact bundle name; GetBundle returns null and HasBundle false when none matches,
    /// and both expect FillActivity to have run so Bundles isn't null.
    /// </summary>
    public Bundle GetBundle(string bundleName)
    {
        Bundle bundle = Bundles.Find((obj) => obj.name == bundleName);
        return bundle;
    }

    public bool HasBundle(string bundleName)
    {
        bool result = Bundles.Exists((obj) => obj.name == bundleName);
        return result;
    }
}
