// Stand-in for the Reporter in-game log console: records show/hide calls and prints them to the log.
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public static Reporter instance;
	// Stand-in only: whether the console is shown, and how many times doShow was called.
	public bool show;
	public int StandIn_ShowCount;

	void Awake()
	{
		if (instance != null && instance != this) { Destroy(gameObject); return; }
		instance = this;
	}

	void OnDestroy() { if (instance == this) instance = null; }

	public void doShow() { show = true; StandIn_ShowCount++; Debug.Log("[Reporter] doShow"); }
	public void doHide() { show = false; Debug.Log("[Reporter] doHide"); }
}
