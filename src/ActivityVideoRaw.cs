/*
 * Models a video activity that either streams or plays a cached file, choosing between a 16:9 and
 * a 4:3 URL by the screen's current aspect ratio. FillActivity reads the URLs and subtitles, and
 * for hidden activities already cached it resolves the local path in advance. Its download states
 * make an undownloaded video READY_FOR_STREAMING rather than TO_DOWNLOAD, and GetURL picks local
 * or streaming playback at play time. PlayActivity either hands the URL to the kids-mode
 * controller or loads a dedicated video scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Belsadex.Bravetor.Analytics;
using System;
using System.Collections.Generic;

//JSON._urlVideo_16_9
//JSON._urlVideo_4_3

//In the CLient, depending in the Aspect Ratio
//_urlVideo_16_9 means the DEFAULT, if the aspect ratio is bigger than 1.7, or the aspect ratio is bigger than 1.5.
//_urlVideo_4_3 for the rest of the aspect ratios.

//subtitles

public class ActivityVideoRaw : ActivityInterface
{

    private Dictionary<int, Subtitle> subtitles = new Dictionary<int, Subtitle>();

    [Serializable]
    public class Subtitle
    {
        public TimeSpan time;
        public string key;
    }

    private string _urlVideo_16_9;
    private string _urlVideo_4_3;
    private string _local_url;

    /// <summary>
    /// Resolved lazily through LoadFromURL on first read and then cached; GetURL clears the cache
    /// when the file isn't local so a stale path isn't reused.
    /// </summary>
    public string LocalURI { get { if (string.IsNullOrEmpty(_local_url)) _local_url = ResourcesMgr.instance.LoadFromURL(GetVideoPathByAspect(), DownloaderMgr.TypeResource.VIDEO, (obj) => obj.Dispose(), false).GetLocalURL(); return _local_url; } }
    public string StreamingURI { get { return GetVideoPathByAspect(); } }
    public Dictionary<int, Subtitle> Subtitles {get {return subtitles;}}
    

    public ActivityVideoRaw(CategoryMgr mngr) : base(mngr) {}

    //Fill 
    protected override void FillActivity(JSON js)
    {
        // Without videoUrls, the single url serves for both aspect ratios.
        if (js.fields.ContainsKey("videoUrls"))
        {
            _urlVideo_16_9 = js.ToJSON("videoUrls").ToString("url16_9");
            _urlVideo_4_3 = js.ToJSON("videoUrls").ToString("url4_3");
        }
        else
        {
            _urlVideo_16_9 = js.ToString("url");
            _urlVideo_4_3 = js.ToString("url");
        }
        GetSubtitles(js.ToJSON("activity_data").ToArray<JSON>("Subtitles"));
        if (Hidden && ResourcesMgr.instance.IsDownloaded(GetVideoPathByAspect()))
        {
            ResourcesMgr.instance.LoadFromURL(GetVideoPathByAspect(), DownloaderMgr.TypeResource.VIDEO, (obj) =>
            {
                _local_url = obj.GetLocalURL();
                obj.Dispose();
            }, false);
        }
    }

    /// <summary>
    /// Times are read as minutes:seconds, e.g. "1:05" becomes 1 minute 5 seconds and key 65. Two
    /// subtitles at the same second make Dictionary.Add throw, and text without a colon fails to
    /// parse.
    /// </summary>
    void GetSubtitles(JSON[] subtitlesArray)
    {
        subtitles.Clear();

        for(int i = 0; i < subtitlesArray.Length; i++)
        {
            Subtitle obj = new Subtitle();

            string timeString = subtitlesArray[i].ToString("time");
            string[] splitTime = timeString.Split(':');
            TimeSpan time = new TimeSpan(0, int.Parse(splitTime[0]), int.Parse(splitTime[1]));
            obj.time = time;

            obj.key = subtitlesArray[i].ToString("key");

            // Keyed by total seconds, as VideoSubtitles looks them up by the playback second.
            subtitles.Add((int)time.TotalSeconds, obj);
        }
    }

    //Maps activity to VideoPlayer
    public override void PlayActivity()
    {
        ActivityRuntimeData runtimeData = ActivityRuntimeData.Create();
        // Kids mode also requires a single-activity playlist. The load time is started and stopped
        // together, recording no load delay, before activity time starts.
        if (IsKidsMode())
        {
            string url = GetURL();
            UIMgr.GetInstance().GetController<KidsModeController>().LoadVideo(url);
            runtimeData.StartLoadTime();
            runtimeData.StopLoadTime();
            runtimeData.StartActivityTime();
        }
        else
        {
            WaitScreen.Show(0.0f);
            SceneManager.LoadScene("VideoRaw");
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    public override ResourcesMgr.BatchObject CreateBatch()
    {
        ResourcesMgr.BatchObject batch = ResourcesMgr.instance.CreateBatch();
        batch.AddURL(GetVideoPathByAspect(), DownloaderMgr.TypeResource.VIDEO);

        return batch;
    }

    /// <summary>
    /// Success needs a non-cancelled, error-free load with at least one download; it stores the
    /// local path and raises OnDownload. Any other outcome falls back to streaming without raising
    /// it.
    /// </summary>
    public override void Download(bool onlyDownload = false)
    {
        downloadStatus = DownloadStatus.DOWNLOADING;

        GetBatch().Load((obj) => {
            if (!obj.IsCanceled() && !obj.HasErrors() && obj.downloads.Count > 0)
            {
                downloadStatus = DownloadStatus.READY;
                _local_url = obj.downloads[0].GetLocalURL();
                DownloadCallback();
                obj.Dispose();
            }
            else
            {
                downloadStatus = DownloadStatus.READY_FOR_STREAMING;
            }
        }, onlyDownload);
    }

    public override void UpdateDownloadStatus()
    {
        if (downloadStatus != DownloadStatus.DOWNLOADING)
        {
            downloadStatus = GetBatch().IsDownloaded()
                ? DownloadStatus.READY
                : DownloadStatus.READY_FOR_STREAMING; //To download final video
        }
    }

    /// <summary>
    /// The base call cancels and sets TO_DOWNLOAD, then the status is replaced so the video can
    /// still stream.
    /// </summary>
    public override void CancelDownload()
    {
        base.CancelDownload();
        downloadStatus = DownloadStatus.READY_FOR_STREAMING; //To download final video
    }

    public bool CanPlayFromLocal()
    {
        return ResourcesMgr.instance.IsDownloaded(GetVideoPathByAspect());
    }

    public string GetURL()
    {
        bool local = CanPlayFromLocal();
        string url = (local
                       ? LocalURI
                       : StreamingURI);
        if(!local)
            _local_url = null; //Set null to avoid local previous video to be reused

        return url;
    }

    /// <summary>
    /// Ratios of 1.5 and above use the 16:9 URL, lower ones the 4:3 URL. E.g. 1920x1080 (1.78) and
    /// 960x640 (1.5) get 16:9, while 1024x768 (1.33) gets 4:3. The result follows the current
    /// screen size, so rotating to portrait switches to 4:3.
    /// </summary>
    string GetVideoPathByAspect()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        string aspectPath = _urlVideo_16_9;

        if (aspectRatio >= 1.7)
        {
            aspectPath = _urlVideo_16_9;
        }
        else if (aspectRatio >= 1.5)
        {
            aspectPath = _urlVideo_16_9;
        }
        else
        {
            aspectPath = _urlVideo_4_3;
        }

        return aspectPath;
    }

    protected bool IsKidsMode()
    {
        return AppController.GetInstance().IsKidsMode() && ActivityPlaylistMgr.GetInstance().IsSingle();
    }
}
