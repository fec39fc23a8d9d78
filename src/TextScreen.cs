/*
 * Shows a text popup with a localized message and calls a callback when closed by button or back
 * press. Create fills the text and stores the callback; Start tints the header and registers the
 * back handler.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextScreen : MonoBehaviour
{
	public delegate void Callback();

	[Header ("Components")]
	public Image top;
	public Text description;

	private Callback m_callback;

	public static TextScreen Create(string txt, Callback _callback)
	{
		GameObject _element = ResourcesMgr.instance.LoadFromResources<GameObject>("UI/UI - Text Screen");
		_element = Instantiate(_element);
		TextScreen _script = _element.GetComponent<TextScreen>();
		_script.description.text = Localization.GetText(txt);
		_script.m_callback = _callback;
		return _script;
	}

	void Start()
	{
		SetDesign();
		AppController.AddBack(ForceClose);
	}

	void SetDesign()
	{
		Color color = Color.blue;
		// Header colour comes from the parentalControl feature's topColor entry.
		ColorUtility.TryParseHtmlString(ConfigJSONReader.getFeature("parentalControl").ToString("topColor", ""), out color);
		top.color = color;
	}

	/// <summary>
	/// The callback runs after the handler is removed and destruction is requested.
	/// </summary>
	public void Close()
	{
		AppController.RemoveBack(ForceClose);
		Destroy(gameObject);
		m_callback();
	}

	private void ForceClose()
	{
		this.Close();
	}
}
