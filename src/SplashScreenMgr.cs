using UnityEngine;

/// <summary>
/// The splash screen shown after the intro video while the start-up finishes; it stays up at
/// least minDuration seconds.
/// </summary>
public class SplashScreenMgr : MonoBehaviour
{
	public float minDuration = 1f;

	private float m_endTime = -1f;

	public void Init()
	{
		gameObject.SetActive(true);
		m_endTime = Time.time + minDuration;
	}

	public bool IsBusy()
	{
		return m_endTime >= 0f && Time.time < m_endTime;
	}
}
