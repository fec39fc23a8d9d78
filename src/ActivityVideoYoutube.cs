/*
 * Represents a video activity played from a remote page URL with nothing to download: Download
 * does nothing, the batch is empty and the status is always READY_FOR_STREAMING. Play loads a
 * dedicated video scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class ActivityVideoYoutube : ActivityInterface
{
    private string m_url;

    public ActivityVideoYoutube(CategoryMgr mngr) : base(mngr) {}

    //Fill 
    protected override void FillActivity(JSON js)
    {
        m_url = js.ToString("url");
    }

    //Maps activity to VideoPlayer
    public override void PlayActivity()
    {
        ActivityRuntimeData runtimeData = ActivityRuntimeData.Create();
        WaitScreen.Show(0.0f);
        SceneManager.LoadScene("VideoYoutube");
    }

    public override void Download(bool onlyDownload = false)
    {
        //nothing to download
    }

    public override ResourcesMgr.BatchObject CreateBatch()
    {
        ResourcesMgr.BatchObject batch = ResourcesMgr.instance.CreateBatch();
        return batch;
    }

    public override void UpdateDownloadStatus()
    {
        downloadStatus = DownloadStatus.READY_FOR_STREAMING;
    }

    public string GetUrl()
    {
        return m_url;
    }

    /// <summary>
    /// Returns the v query parameter, e.g. "...?v=abc&amp;t=10" gives "abc"; without it the result
    /// is null.
    /// </summary>
    public string GetVideoId()
    {
        var uriQuery = GetQueryParameters(m_url);
        string id;
        uriQuery.TryGetValue("v", out id);
        return id;
    }

    /// <summary>
    /// Only text after the first '?' is parsed; pairs without exactly one '=' are skipped, and a
    /// repeated key makes Add throw.
    /// </summary>
    Dictionary<string, string> GetQueryParameters(string url)
	{
		var qdic = new Dictionary<string, string>();

		if (url.IndexOf('?') != -1)
		{
			var querystring = url.Substring(url.IndexOf('?') + 1);
			var args = querystring.Split('&');
			foreach(var arg in args) {
				var kvpair = arg.Split('=');
				if (kvpair.Length == 2) {
					qdic.Add(kvpair[0], kvpair[1]);
				}
			}
		}

		return qdic;
	}
}
