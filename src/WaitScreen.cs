/*
 * Keeps one blocking wait overlay at a time through a static instance. Show creates it and blocks
 * input, optionally keeping it invisible for a delay; Hide unblocks input and destroys it.
 */
using System.Collections;
using UnityEngine;

public class WaitScreen : MonoBehaviour
{
	public static WaitScreen instance;

	public Canvas canvas;

	private float m_timeMinimunWait = 1f;
	private System.DateTime m_timeStart;
	private float m_minSecondsBeforeShow;
	private bool m_destroyed;

	/// <summary>
	/// A call while one is already showing does nothing, so its delay is ignored.
	/// </summary>
	public static void Show(float minSecondsBeforeShow = 0f)
	{
		if (instance == null)
		{
			AppController.SetInputBlocked(true);
			WaitScreen _script = ResourcesMgr.instance.LoadFromResources<WaitScreen>("UI/UI - Wait Screen");
			instance = Instantiate(_script);
			instance.Setup(minSecondsBeforeShow);
		}
	}

	public static void Hide(bool instant = false)
	{
		if (instance != null)
		{
			AppController.SetInputBlocked(false);
			instance.Destroy(instant);
			instance = null;
		}
	}

	void Setup(float minSecondsBeforeShow)
	{
		m_timeStart = System.DateTime.Now;
		m_minSecondsBeforeShow = minSecondsBeforeShow;

		// With a delay the overlay exists and input is blocked, but nothing is drawn until the
		// delay passes.
		if(minSecondsBeforeShow > 0f)
		{
			canvas.enabled = false;
			StartCoroutine(WaitForShow());
		}
	}

	IEnumerator WaitForShow()
	{
		yield return new WaitForSeconds(m_minSecondsBeforeShow);

		// Stops a late coroutine from showing an overlay that Hide has already removed.
		if(!m_destroyed)
		{
			canvas.enabled = true;
		}
	}

	void Destroy(bool instant)
	{
		m_destroyed = true;

		if (instant)
		{
			Destroy(gameObject);
		}
		else
		{
			// Destruction is delayed by the time since Show, capped at one second: shown 0.3 s ago
			// gives 0.3 s, shown 5 s ago gives 1 s.
			float _diff = (float)(System.DateTime.Now - m_timeStart).TotalSeconds;
			float _time = Mathf.Max(0f, Mathf.Min(m_timeMinimunWait, _diff));
			Destroy(gameObject, _time);
		}
	}
}
