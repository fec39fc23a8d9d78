/*
 * Keeps one persistent Unity object that builds plain manager objects the first time each is
 * requested, starts them and then drives them every frame. GetInstance creates the host object and
 * component, and the component's Awake prepares the shared update list before any getter can run.
 * Each getter constructs its manager once, calls Start and appends it to that list, so Update
 * calls managers in the order they were first requested. Unity pause and focus callbacks on the
 * host are forwarded to static events that any code can subscribe to.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

///<Summary>
/// AppMgr holds all the mini logic managers (such as ads, api, download..) as a sub component of itself. Use this only for managers
/// that do not contain MonoBehaviours. AppMgr is initialized lazily, so it's created when a manager method is called for the first time. 
///</Summary>
public class AppMgr : MonoBehaviour
{
	//All logic mgrs in a list to be updated
	private List<ILogicMgr> m_logicMgrs;

	/// <summary>
	/// Each field stays null until its getter is first called; a non-null value means the manager
	/// has been started and is already in the update list.
	/// </summary>
	private NetworkMgr m_networkMgr;
	private DownloaderMgr m_downloaderMgr;
	private ExperimentMgr m_experimentMgr;
	private PoolMgr m_poolMgr;
	private ReferralMgr m_referralMgr;
	private AdjustMgr	m_adjustMgr;
	private PushNotificationsMgr m_pushNotificationsMgr;
	private BasicModeMgr m_basicModeMgr;
	private ActivityPlaylistMgr m_activityPlaylistMgr;
	private UIMgr m_uiMgr;
	private ActivityHistoryMgr m_activityHistoryMgr;
	private TutorialMgr m_tutorialMgr;
	private DeepLinkMgr m_deepLinkMgr;
	private UXCamMgr m_UXCamMgr;
	private MinigameTestMgr m_minigameTestMgr;
	private TimeMgr m_timeMgr;


	//The singleton instance
	private static AppMgr m_instance = null;

	/// <summary>
	/// Static, so listeners can subscribe without calling GetInstance, but the events are raised
	/// only from a live AppMgr's Unity callbacks.
	/// </summary>
	public static event Action<bool> OnPause;
	public static event Action OnFocus;

	// Returns the instance of this singleton.
	public static AppMgr GetInstance()
    {
		// Unity's null check also treats a destroyed component as null, so a destroyed host is
		// replaced by a new one.
		if( m_instance == null )
		{
			GameObject m_gameObject = new GameObject( "AppMgr" );
			// AddComponent runs Awake before returning, so the manager list exists before the
			// caller can reach any getter.
			m_instance = m_gameObject.AddComponent<AppMgr>();
			// Keeps the host, and every registered manager with it, alive across scene loads.
			DontDestroyOnLoad( m_gameObject );
		}

		return m_instance;
	}

    private void Awake()
    {
		m_logicMgrs = new List<ILogicMgr>();
    }

    // Update is called every frame
    void Update ()
	{
        // The loop indexes by a count that is read again on each pass instead of using foreach, so
        // a manager's Update can call a getter. The new manager is appended and updated later in
        // the same loop, and the list does not throw for being modified.
        for(int i = 0; i < m_logicMgrs.Count; ++i)
        {
            ILogicMgr currentMgr = m_logicMgrs[i];
            currentMgr.Update();
        }
	}

	public NetworkMgr GetNetworkMgr(){

		if (m_networkMgr == null)
		{
			m_networkMgr = new NetworkMgr ();
			// Start runs before the manager joins the list, so its first Update always follows
			// Start; if Start itself requests another manager, that one registers and updates
			// first.
			m_networkMgr.Start ();
			m_logicMgrs.Add (m_networkMgr);
		}

		return m_networkMgr;
	}

	public ExperimentMgr GetExperimentMgr()
	{

		if (m_experimentMgr == null)
		{
			m_experimentMgr = new ExperimentMgr ();
			m_experimentMgr.Start ();
			m_logicMgrs.Add (m_experimentMgr);
		}

		return m_experimentMgr;
	}

    public DownloaderMgr GetDownloaderMgr()
    {
        if(m_downloaderMgr == null)
        {
            m_downloaderMgr = new DownloaderMgr();
            m_downloaderMgr.Start();
            m_logicMgrs.Add(m_downloaderMgr);
        }

        return m_downloaderMgr;
    }

	public PoolMgr GetPoolMgr()
	{
		if (m_poolMgr == null) 
		{
			m_poolMgr = new PoolMgr ();
			m_poolMgr.Start ();
			m_logicMgrs.Add (m_poolMgr);
		}

		return m_poolMgr;
	}
    
	public ReferralMgr GetReferralMgr() 
	{
        if (m_referralMgr == null) 
		{
			m_referralMgr = new ReferralMgr();
			m_referralMgr.Start();
			m_logicMgrs.Add(m_referralMgr);
        }
        return m_referralMgr;
    }

	public AdjustMgr GetAdjustMgr()
	{
		if (m_adjustMgr == null)
		{
			m_adjustMgr = new AdjustMgr();
			m_adjustMgr.Start();
			m_logicMgrs.Add(m_adjustMgr);
		}
		return m_adjustMgr;
	}

	public PushNotificationsMgr GetPushNotificationsMgr()
	{
		if (m_pushNotificationsMgr == null)
		{
			m_pushNotificationsMgr = new PushNotificationsMgr();
			m_pushNotificationsMgr.Start();
			m_logicMgrs.Add(m_pushNotificationsMgr);
		}
		return m_pushNotificationsMgr;
	}

	public BasicModeMgr GetBasicModeMgr()
	{
		if (m_basicModeMgr == null)
		{
			m_basicModeMgr = new BasicModeMgr();
			m_basicModeMgr.Start();
			m_logicMgrs.Add(m_basicModeMgr);
		}
		return m_basicModeMgr;
	}

	public ActivityPlaylistMgr GetActivityPlaylistMgr()
	{
		if (m_activityPlaylistMgr == null)
		{
			m_activityPlaylistMgr = new ActivityPlaylistMgr();
			m_activityPlaylistMgr.Start();
			m_logicMgrs.Add(m_activityPlaylistMgr);
		}
		return m_activityPlaylistMgr;
	}

	public UIMgr GetUIMgr()
	{
		if (m_uiMgr == null)
		{
			m_uiMgr = new UIMgr();
			m_uiMgr.Start();
			m_logicMgrs.Add(m_uiMgr);
		}
		return m_uiMgr;
	}

	public ActivityHistoryMgr GetActivityHistoryMgr()
	{
		if(m_activityHistoryMgr == null)
		{
			m_activityHistoryMgr = new ActivityHistoryMgr();
			m_activityHistoryMgr.Start();
			m_logicMgrs.Add(m_activityHistoryMgr);
		}
		return m_activityHistoryMgr;
	}


	public TutorialMgr GetTutorialMgr()
	{
		if(m_tutorialMgr == null)
		{
			m_tutorialMgr = new TutorialMgr();
			m_tutorialMgr.Start();
			m_logicMgrs.Add(m_tutorialMgr);
		}
		return m_tutorialMgr;
	}	


	public DeepLinkMgr GetDeepLinkMgr()
	{
		if(m_deepLinkMgr == null)
		{
			m_deepLinkMgr = new DeepLinkMgr();
			m_deepLinkMgr.Start();
			m_logicMgrs.Add(m_deepLinkMgr);
		}
		return m_deepLinkMgr;
	}

	public UXCamMgr GetUXCamMgr()
	{
		if(m_UXCamMgr == null)
		{
			m_UXCamMgr = new UXCamMgr();
			m_UXCamMgr.Start();
			m_logicMgrs.Add(m_UXCamMgr);
		}
		return m_UXCamMgr;
	}

	public MinigameTestMgr GetMinigameTestMgr()
	{
		if(m_minigameTestMgr == null)
		{
			m_minigameTestMgr = new MinigameTestMgr();
			m_minigameTestMgr.Start();
			m_logicMgrs.Add(m_minigameTestMgr);
		}
		return m_minigameTestMgr;
	}	

	public TimeMgr GetTimeMgr()
	{
		if(m_timeMgr == null)
		{
			m_timeMgr = new TimeMgr();
			m_timeMgr.Start();
			m_logicMgrs.Add(m_timeMgr);
		}
		return m_timeMgr;
	}	

	void OnApplicationPause (bool paused) 
	{
		// The event is null when nobody has subscribed; the paused flag is passed through
		// unchanged, so listeners see both pausing and resuming.
		if( OnPause != null )
			OnPause(paused);
	}
	
	void OnApplicationFocus(bool hasFocus) 
	{
		// Only regaining focus is forwarded; losing focus raises nothing.
		if( hasFocus && OnFocus != null )
			OnFocus();
	}
}
