using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the localized text of its key into the Text on the same GameObject when it starts and on
/// each Refresh (after a language change).
/// </summary>
public class UILocalization : MonoBehaviour
{
	public string key;

	void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		if (string.IsNullOrEmpty(key))
			return;

		Text text = GetComponent<Text>();
		if (text != null)
			text.text = Localization.GetText(key);
	}
}
