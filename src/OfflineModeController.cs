using System;
using UnityEngine;

/// <summary>
/// The offline screen. Show offers "Retry" and "Continue offline" and answers whether the app is
/// online: true once a retry reaches the server, false when the user goes on offline.
/// ShowNoInternet offers only "Retry" and answers after each retry whether the app is still
/// offline; the screen stays up until a retry succeeds. The buttons call RetryClick and
/// ContinueOfflineClick.
/// </summary>
public class OfflineModeController : MonoBehaviour
{
	private static OfflineModeController s_instance;

	private Action<bool> m_onDone;
	private bool m_noInternet;
	private bool m_checking;

	public bool IsShown { get; private set; }

	public static OfflineModeController GetInstance()
	{
		if (s_instance == null)
		{
			GameObject go = new GameObject("OfflineModeController");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<OfflineModeController>();
			go.SetActive(false);
		}
		return s_instance;
	}

	void Awake()
	{
		if (s_instance == null)
			s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	public void Show(Action<bool> onDone)
	{
		Open(onDone, false);
	}

	public void ShowNoInternet(Action<bool> onDone)
	{
		Open(onDone, true);
	}

	private void Open(Action<bool> onDone, bool noInternet)
	{
		m_onDone = onDone;
		m_noInternet = noInternet;
		IsShown = true;
		gameObject.SetActive(true);
	}

	private void Close()
	{
		IsShown = false;
		gameObject.SetActive(false);
	}

	public void RetryClick()
	{
		if (!IsShown || m_checking)
			return;
		m_checking = true;
		RalrezoAPI.getInstance().CheckStartConnection((bool success, string txt, int[] errors) =>
		{
			m_checking = false;
			Action<bool> onDone = m_onDone;
			if (success)
			{
				NetworkMgr.GetInstance().SetInternetConnection(true);
				m_onDone = null;
				Close();
			}
			else if (!m_noInternet)
			{
				// Still offline: the screen stays up for another try.
				return;
			}
			if (onDone != null)
				onDone(m_noInternet ? !success : success);
		});
	}

	public void ContinueOfflineClick()
	{
		if (!IsShown || m_noInternet)
			return;
		Action<bool> onDone = m_onDone;
		m_onDone = null;
		Close();
		if (onDone != null)
			onDone(false);
	}
}
