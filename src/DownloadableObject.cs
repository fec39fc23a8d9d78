/*
 * Downloads one remote resource into a lowercase per-type folder under the downloads directory
 * with WebClient, checks files up to 500000 bytes by comparing their MD5 with the ETag, and then
 * reloads the file through WWW so callers can take a texture, sprite, audio clip or asset bundle
 * from it. The completion handler runs on WebClient's thread, copies the response headers and
 * passes the check and the disk load to the main thread. Callers poll IsDownloadFinished,
 * HasErrors and GetProgress, then call a getter, most of which Dispose the object. HeaderFound
 * decides between a fresh download and loading the existing file by comparing ETags.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System;
using UnityEngine;

public class DownloadableObject
{
	//En segundos
	private const float DOWNLOAD_TIMEOUT = 10f;
    /// <summary>
    /// m_maxTimeout starts at this first-byte limit and drops to DOWNLOAD_TIMEOUT once the first
    /// progress event arrives; this class only resets m_timeout and exposes it through TimeOut.
    /// </summary>
    private const float DOWNLOAD_TIMEOUT_FIRST_BYTE = 20f;
	private DownloaderMgr.TypeResource m_typeResource = new DownloaderMgr.TypeResource();
	private Action<DownloadableObject> m_onFinish = null;
	private Dictionary<string, string> m_clientHeaders;
	private WebClient m_client = null;
	private WWW m_diskLoad = null;
	private bool m_downloadStarted = false;
	private bool m_fromDisk = false;
	private bool m_diskLoadStarted = false;
	/// <summary>
	/// Backs IsDone; cleared by StartDownload and LoadFromDisk, set only through the IsDone setter.
	/// </summary>
	private bool m_finishedDownload = false;
	private bool m_onlyDownload = false;
    /// <summary>
    /// Set once the file is on disk and has passed the MD5 check, and by LoadFromDisk; it is what
    /// IsDownloadFinished returns for download-only objects.
    /// </summary>
    private bool m_downloadFinished = false;
	private string m_url = string.Empty;
	private string m_etag = string.Empty;
	/// <summary>
	/// Counts attempts; StartDownload increments it, so with maxRetries 3 the third call leaves it
	/// at 3 and CanRetryDownload returns false.
	/// </summary>
	private int m_curRetry = 0;
	private int m_maxRetries = 3;
	private float m_timeout = 0f;
    private float m_maxTimeout = DOWNLOAD_TIMEOUT_FIRST_BYTE;
	private float m_lastProgress = 0f;
	private string m_webErrors = string.Empty;
	private bool m_canceled = false;
	private string m_fileName = string.Empty;
	private string m_filePath = string.Empty;
    /// <summary>
    /// Written from WebClient's progress callback as a fraction, so 42% becomes 0.42.
    /// </summary>
    private float m_currentProgress;
    /// <summary>
    /// Taken from Content-Length; it stays 0 when that header is absent.
    /// </summary>
    private long m_totalSize;

    /// <summary>
    /// Only stores settings; nothing is fetched until StartDownload or LoadFromDisk is called.
    /// </summary>
    public DownloadableObject(string url, DownloaderMgr.TypeResource type, int maxRetries = 3, bool onlyDownload = false)
	{
		m_url = url;
		m_typeResource = type;
		m_downloadStarted = false;
		m_fromDisk = false;
		m_curRetry = 0;
		m_maxRetries = maxRetries;
		m_onlyDownload = onlyDownload;
        m_downloadFinished = false;
        m_diskLoadStarted = false;
    }

    //GETTERS Y SETTERS**********************************************************************************************************************

	public DownloaderMgr.TypeResource Type
	{
		get { return m_typeResource; }
	}

	public string Url
	{
		get { return m_url; }
	}

	public string ETAG
	{
		get { return m_etag; }
		set { m_etag = value; }
	}

    public bool FromDisk
    {
        get { return m_fromDisk; }
    }

    public bool Canceled
    {
        get { return m_canceled; }
    }

	public string FileName
	{
		get { return m_fileName; }
		set { m_fileName = value; }
	}

    public long FileSize
    {
        get { return m_totalSize; }
    }

    public float TimeOut
    {
        get { return m_timeout; }
        set { m_timeout = value; }
    }

    public float MaxTimeout
    {
        get { return m_maxTimeout; }
    }

    public bool IsDone
    {
        get { return m_finishedDownload; }
        set { m_finishedDownload = value; }
    }

    public bool OnlyDownload
    {
        get { return m_onlyDownload; }
    }


    /// <summary>Realiza la descarga del archivo.</summary>
    public void StartDownload()
    {
        // Resets per-attempt state so a retry starts clean; the retry counter grows on every call.
        IsDone = false;
        m_curRetry++;
        m_webErrors = string.Empty;
        m_canceled = false;
        m_diskLoadStarted = false;
        m_downloadFinished = false;
        string strDownloadsDir = Path.Combine(DownloaderMgr.GetInstance().GetDownloadsDirPath(), Type.ToString().ToLower());

        if (!Directory.Exists(strDownloadsDir))
            Directory.CreateDirectory(strDownloadsDir);

        if (string.IsNullOrEmpty(m_fileName))
        {
            string[] urlWithoutParameters = m_url.Split('?');
            Guid g = Guid.NewGuid();


            string[] url = urlWithoutParameters[0].Split('/');
            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(url[url.Length - 1]);
            string extension = Path.GetExtension(url[url.Length - 1]);
            m_fileName = string.Format("{0}_{1}{2}", filenameWithoutExtension, g.ToString().Replace("-", string.Empty), extension);
        }

        m_filePath = Path.Combine(strDownloadsDir, m_fileName);

        m_client = new WebClient();
        m_client.Proxy = null;
        m_client.DownloadFileCompleted += DownloadFileCompleted;
        // The progress handler is attached after the download starts; every event resets m_timeout
        // and switches to the shorter limit.
        m_client.DownloadFileAsync(new Uri(m_url), m_filePath);
        m_client.DownloadProgressChanged += (object s, DownloadProgressChangedEventArgs e) =>
        {
            m_timeout = 0f;
            m_maxTimeout = DOWNLOAD_TIMEOUT;
            m_currentProgress = (float)e.ProgressPercentage / 100f;
        };
        m_downloadStarted = true;
    }

    // CORRE EN HILO PARALELO!
    private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // Runs on WebClient's thread, so only fields are assigned here and the Unity work is
        // queued for the main thread.
        if (e.Error != null)
        {
            m_webErrors = e.Error.Message;
        }
        else
        {
            if (e.Cancelled)
            {
                m_webErrors = "Download canceled";
                m_canceled = true;
                // Removes the partial file left by a cancelled transfer.
                if (File.Exists(m_filePath))
                    File.Delete(m_filePath);
            }
            else
            {
                // The sender, not m_client: a Cancel on the main thread may have cleared m_client meanwhile.
                WebClient client = (WebClient)sender;
                m_totalSize = Convert.ToInt64(client.ResponseHeaders["Content-Length"]);
                // Quotes are stripped so the value can be compared with the lowercase hex MD5
                // string.
                m_etag = (client.ResponseHeaders["ETAG"] ?? string.Empty).Replace("\"", string.Empty);

                m_clientHeaders = new Dictionary<string, string>();
                // Copies every header into a plain dictionary; a repeated key keeps the last
                // value.
                for (int i = 0; i < client.ResponseHeaders.Count; i++)
                {
                    m_clientHeaders[client.ResponseHeaders.GetKey(i)] = client.ResponseHeaders.Get(i);
                }

                RalrezoManager.RunOnMainThread(() => {
                        Finish_DownloadFileCompleted();
				});
			}	
		}
	}

	private void Finish_DownloadFileCompleted(){
        // Files above 500000 bytes skip the MD5 check; a size of 0 from a missing Content-Length
        // counts as small and is hashed.
        bool isBigFile = m_totalSize > 500000; // 500KB bigger is considered a bigfile
		string folder = Type.ToString ().ToLower ();
		// Rebuilds the same location as m_filePath, joined with forward slashes.
		string downloadedFilePath = string.Format ("{0}/{1}/{2}", DownloaderMgr.GetInstance ().GetDownloadsDirPath (), folder, m_fileName);
        string strMD5 = string.Empty;

        //Check the eTag
        if (!isBigFile) {
            MD5 md5 = MD5.Create();
            FileStream fs = File.OpenRead (downloadedFilePath);
            // Produces 32 lowercase hex characters without dashes, the format the cleaned ETag is
            // compared against.
            strMD5 = BitConverter.ToString (md5.ComputeHash (fs)).Replace ("-", string.Empty).ToLower ();
            fs.Close ();
        }

        // A mismatch records an error and marks the object canceled, so IsDownloadFinished returns
        // true and CanGet refuses the result.
        if (strMD5 != m_etag && !isBigFile)
        {
			m_webErrors = "MD5 and Etag doesn't match";
            m_canceled = true;
		}
		else
        {
			m_downloadFinished = true;

			//Load the downloaded file to disk
			if (!m_onlyDownload)
            {
				LoadFromDisk ("file://" + downloadedFilePath);
			}
		}
	}

	/// <summary>
	/// Carga el archivo desde el disco
	/// </summary>
	public void LoadFromDisk(string path)
	{
		// Sets every stage flag, so IsDownloadFinished then waits only on the WWW load finishing.
		IsDone = false;
		m_diskLoad = new WWW(path);
		m_downloadStarted = true;
		m_diskLoadStarted = true;
		m_downloadFinished = true;
		m_fromDisk = true;
	}

	public void SetOnFinish(Action<DownloadableObject> callback)
	{
		m_onFinish = callback;
	}

	public void Finish()
	{
		if (m_onFinish != null)
			m_onFinish(this);
	}

	public bool CanRetryDownload()
	{
		return m_curRetry < m_maxRetries;
	}

    public bool IsDownloadNull()
	{
		return m_client == null && m_diskLoad == null;
	}

    /// <summary>
    /// With a live client, CancelAsync makes DownloadFileCompleted run with Cancelled set, which
    /// deletes the partial file; m_client is cleared here, which is why that handler uses its
    /// sender. Without a client the disk load is disposed. Further calls do nothing once Canceled
    /// is true.
    /// </summary>
    public void Cancel()
	{
		if(!Canceled){
            DownloaderMgr.GetInstance().RemoveURL (m_url);
            if (m_client != null)
            {
                m_client.CancelAsync ();
                m_client = null;
            }
            else
            {
                Dispose ();
			}
            m_canceled = true;
		}
    }

    public bool HasHeader(string header)
	{
		// Headers exist only after a successful WebClient completion; a disk-only load has none.
		if (!m_downloadStarted || m_clientHeaders == null || m_clientHeaders.Count == 0)
			return false;
		
		return m_clientHeaders.ContainsKey(header);
	}

	public float GetProgress()
	{
		float progress = 0f;
		if (m_downloadStarted )
		{   	
			progress = m_currentProgress;
		}
		// A first reading of exactly 0.5 after a reading of 0 is reported as 0.
		if (progress == 0.5f && m_lastProgress == 0f)
			progress = 0f;

		m_lastProgress = progress;
		return progress;
	}

	public bool IsDownloadFinished()
    {
        // A canceled object counts as finished so pollers stop waiting, and CanGet then rejects
        // it.
        if (Canceled)
			return true;

		if (m_onlyDownload)
			return m_downloadFinished;
		
        // The normal path needs the WWW disk load to exist and be done; after Dispose this returns
        // false.
        return m_downloadStarted && !IsDownloadNull() && m_diskLoadStarted && m_diskLoad.isDone;
	}

	public bool HasErrors()
	{
		return !string.IsNullOrEmpty(GetErrors());
	}

	public string GetErrors()
    {
        if(!string.IsNullOrEmpty(m_webErrors)) return m_webErrors;

		// Web errors take priority; the WWW error is read only once the disk load has completed,
		// otherwise null.
		return !m_downloadStarted || !m_diskLoadStarted || m_diskLoad == null || !m_diskLoad.isDone ? null : m_diskLoad.error;
	}

	public Dictionary<string, string> GetHeaders()
	{
        if (!m_downloadStarted)
            return null;

        return  m_clientHeaders;
	}

	public Texture2D GetTexture2D()
	{
		if (!CanGet()) return null;

        // The texture is read before Dispose releases the WWW, so a second call fails CanGet and
        // returns null.
        Texture2D tex = m_diskLoad.texture;
		Dispose ();

		return tex;
	}

	public Sprite GetSprite()
	{
		if (!CanGet()) return null;

        Texture2D tex = m_diskLoad.texture;

        // Does not Dispose, so the loaded data stays available; the pivot Vector2.zero is the
        // bottom-left corner.
        return Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), Vector2.zero);
	}

	public bool CanGet()
    {
        bool canGet = true;

        // Checks run in order not-finished, errors, canceled, so a cancellation that recorded an
        // error message is logged as an error.
        if (!IsDownloadFinished()) {
            DebugSystem.LogError("Download_GetResource", "Trying to get " + m_url + " before is downloaded");
            canGet = false;
        }
		else if (HasErrors()) {
            DebugSystem.LogError("Download_GetResource", "Trying to get " + m_url + " and has errors " + GetErrors());
            canGet = false;
        }
		else if (Canceled) {
            DebugSystem.Log("Download_GetResource => Trying to get " + m_url + " already canceled");
            canGet = false;
        }

        return canGet;
	}

    public Texture2D GetTexture2D(Texture2D source)
	{
		if (!CanGet()) return null;

        // Fills the caller's texture and returns that same instance.
        m_diskLoad.LoadImageIntoTexture(source);
        Dispose ();

        return source;
	}

	public AudioClip GetAudioClip()
	{
		if (!CanGet()) return null;

        AudioClip clip = m_diskLoad.audioClip;
		Dispose ();

		return clip;
	}

    public AssetBundle GetAssetBundle()
	{
		if (!CanGet()) return null;

        AssetBundle bundle = m_diskLoad.assetBundle;
		Dispose ();
        
		return bundle;
	}

    public void HeaderFound(bool success, string response, int[] errors)
	{
		// The manager is notified first, whatever the outcome.
		DownloaderMgr.GetInstance ().HeaderFound (this);
        if (success)
        {
            string tempETAG = new JSON() { serialized = response }.ToString("ETag", string.Empty).Replace("\"", string.Empty);
            // A changed ETag means the remote file differs, so it is downloaded again; a matching
            // one reuses the local file and refreshes the stored headers.
            if (tempETAG != m_etag)
            {
                DownloaderMgr.GetInstance().StartDownload(this);
            }
            else
            {
                DownloaderMgr.GetInstance().StartLoadFromDisk(this);
                DownloaderMgr.GetInstance().UpdateHeadersDownload(m_url);
            }
        }
        else
        {
            // When the header request fails, the existing local copy is loaded.
            DownloaderMgr.GetInstance().StartLoadFromDisk(this);
        }
	}

    /// <summary>
    /// Adapts a successful response to the onResultRequest shape with an empty error list.
    /// </summary>
    public void HeaderSuccess(string response, onResultRequest callBack)
    {
        if (callBack != null)
            callBack(true, response, new int[] { });
    }

    /// <summary>
    /// Same adapter for failures, passing false as the success flag.
    /// </summary>
    public void HeaderFail(string response, onResultRequest callBack)
    {
        if (callBack != null)
            callBack(false, response, new int[] { });
    }

    public string GetLocalURL()
    {
        return DownloaderMgr.GetInstance().GetFilePath(m_url, true);
    }

    /// <summary>
    /// Both fields are nulled after disposal, so repeated calls do nothing further.
    /// </summary>
    public void Dispose(){
		if (m_diskLoad != null) {
			m_diskLoad.Dispose ();
			m_diskLoad = null;
		}

		if (m_client != null) {
			m_client.Dispose ();
			m_client = null;
		}
	}

}
