/*
 * Holds one pending deep link read from the Android player's query. The link is loaded on start
 * and again each time the app resumes. A newly read link replaces the pending one, while reading
 * no link leaves the pending one in place until ConsumeDeeplink clears it. Resuming with a pending
 * link raises OnDeeplinkRun, and OpenDeeplink sends the open analytics event once per link.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using static Belsadex.Bravetor.Analytics.Events;

public class DeepLinkMgr : ILogicMgr
{
    public static event System.Action OnDeeplinkRun;

    private Deeplink m_currentDeeplink;

    public Deeplink CurrentDeeplink { get { return m_currentDeeplink; } }

    public static DeepLinkMgr GetInstance()
    {
        return AppMgr.GetInstance().GetDeepLinkMgr();
    }

    public override void Start()
    {
        ReloadDeeplink();
        AppMgr.OnPause += OnPause;
    }

    public bool HasDeeplink()
    {
        return m_currentDeeplink != null;
    }

    public void CheckDeeplink(System.Action callback)
    {
        Deeplink deeplink = ReadDeeplink();
        if (deeplink != null)
        {
            m_currentDeeplink = deeplink;
        }

        // Runs the callback for a link that was already pending too, not only for one just read.
        if (m_currentDeeplink != null)
        {
            callback();
        }
    }

    public void OpenDeeplink()
    {
        // The opened flag keeps repeat calls from sending the event twice.
        if(m_currentDeeplink != null && !m_currentDeeplink.opened)
        {
            m_currentDeeplink.opened = true;
            Belsadex.Bravetor.Analytics.Events.Deeplink.DeeplinkOpen(m_currentDeeplink.DeeplinkID);
        }
    }

    public void ConsumeDeeplink()
    {
        m_currentDeeplink = null;
    }

    public void SetDeeplink(string url)
    {
        // Built from a full URL, whereas links read from the player are built from the query
        // string.
        m_currentDeeplink = Deeplink.CreateWithURL(url);
    }

    //#################################
    //#### PRIVATE METHODS ####
    //#################################
    #region Native methods
	[DllImport ("__Internal")]
	private static extern string ReadDeepLinkUrl();    

	[DllImport ("__Internal")]
	private static extern void ClearDeepLinkUrl();    

    private string ReadQuery()
    {
        string query = string.Empty;
        AndroidJavaClass classInstance = new AndroidJavaClass("es.belsadex.UnityPlayerOverride");
        query = classInstance.GetStatic<string>("query");
        return query;
    }

    private void ClearQuery()
    {
        AndroidJavaClass classInstance = new AndroidJavaClass("es.belsadex.UnityPlayerOverride");
        AndroidJavaObject instance = classInstance.GetStatic<AndroidJavaObject>("instance");
        instance.Call("clearQuery");
    }
    #endregion

    private Deeplink ReadDeeplink()
    {
        string deeplinkUrl = ReadQuery();
        // Cleared right after reading so the same query is not turned into a link again on the
        // next resume.
        ClearQuery();

        Deeplink d = null;
        if (!string.IsNullOrEmpty(deeplinkUrl))
        {
            d = Deeplink.CreateWithQuery(deeplinkUrl);
        }
        return d;
    }

    private void ReloadDeeplink()
    {
        Deeplink deeplink = ReadDeeplink();
        if (deeplink != null)
        {
            m_currentDeeplink = deeplink;
        }
    }

    private void OnPause(bool paused)
    {
        if (!paused)
        {
            ReloadDeeplink();

            if (m_currentDeeplink != null && OnDeeplinkRun != null)
            {
                OnDeeplinkRun();
            }
            
        }
    }

}
