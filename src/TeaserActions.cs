/*
 * Forwards UI button presses to the linked TeaserMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeaserActions : MonoBehaviour
{
	public TeaserMgr _mgr;

	public void OnBackPressed()
	{
		_mgr.OnBackPressed();
	}

	public void OnButtonPressed()
	{
		_mgr.OnButtonPressed();
	}
}
