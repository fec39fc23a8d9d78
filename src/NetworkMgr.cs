/**
 * Manager to check the internet connection.
 * It only maintains a boolean with the internet status,
 * so anyone can use it with no callback needed.
 * It checks for internet connection. Periodically
 * and it waits more time each time. It resets the counting
 * if the status changes.
 * Also dispatches events when going Online/Offline
 */
using System;
using UnityEngine;
using static Belsadex.Bravetor.Analytics.Events;

/// <summary>
/// The wait between checks grows by 3 s up to 5 minutes and drops back to 1 minute when the status
/// changes.
/// </summary>
public class NetworkMgr : ILogicMgr{
    private bool							m_hasInternetConnection = true;
	private float							MAX_TIME_CHECK = 300f; // 5 mins
	private float 							MIN_TIME_CHECK = 60f; // 1 min
	private float							STEP_TIME_CHECK = 3f; // 3 s
	private float							m_NextTimeCheck = 60f;
	private float							m_CurStepTime;

	public static event Action				OnEnterOnline;
	public static event Action				OnEnterOffline;
	
	public static NetworkMgr GetInstance(){
		return AppMgr.GetInstance().GetNetworkMgr();
	}
	
	/// <summary>
	/// Checks run at 60 s, then 63 s, 66 s and so on; each answer sets the status.
	/// </summary>
	public override void Update(){
		m_CurStepTime += Time.deltaTime;
		if(m_CurStepTime > m_NextTimeCheck){
			m_CurStepTime = 0;
			m_NextTimeCheck = Mathf.Min(m_NextTimeCheck + STEP_TIME_CHECK, MAX_TIME_CHECK);
			RalrezoAPI.getInstance().CheckStartConnection(CheckInternetCallback);
		}
	}
	
	public bool HasInternetConnection()
	{
		return m_hasInternetConnection;
	}
	
	/// <summary>
	/// The events fire only on a real change; the listeners run on the main thread through
	/// RunOnMainThread.
	/// </summary>
	public void SetInternetConnection(bool a_bConnectionStatus){
		if(m_hasInternetConnection != a_bConnectionStatus){
			if(a_bConnectionStatus){
				GeneralEvents.GoOnline();
			} else {
				GeneralEvents.GoOffline();
			}
			RalrezoManager.RunOnMainThread(delegate{
				if(a_bConnectionStatus){
					if(NetworkMgr.OnEnterOnline != null){
						NetworkMgr.OnEnterOnline();
					}
				} else {
					if(NetworkMgr.OnEnterOffline != null){
						NetworkMgr.OnEnterOffline();
					}
				}
			});

			m_CurStepTime = 0;
			m_NextTimeCheck = MIN_TIME_CHECK;
		}
		m_hasInternetConnection = a_bConnectionStatus;
	}

	private void CheckInternetCallback(bool success, string txt, int[] errors){
		SetInternetConnection(success);
	}

}
