/*
 * Shows a modal yes/no confirmation popup built from a prefab with localized title and
 * description. Create instantiates it and stores the callback and its parameters. Start tints the
 * header and registers the hardware back button. A button press or back press ends in Close, which
 * reports the choice to the callback, closes the popup in UIMgr and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;


public class ConfirmScreen : MonoBehaviour
{
	/// <summary>
	/// Receives the user's choice together with whatever extra arguments were passed to Create.
	/// </summary>
	public delegate void Callback(bool success, object[] parameters = null);

	[Header ("Components")]
	public Image top;
	public Text title;
	public Text description;

	private Callback m_callback;
	private object[] callbackParameters;

	/// <summary>
	/// Marks the confirmation as the current popup before the prefab exists, so the matching
	/// ClosePopup in Close balances it.
	/// </summary>
	public static ConfirmScreen Create(string titleTextKey, string middleTextKey, Callback callback, params object[] parameters)
	{
		UIMgr.GetInstance().CurrentPopup = UIPopupName.Confirmation;
		GameObject _element = ResourcesMgr.instance.LoadFromResources<GameObject>("UI/UI - Confirm Screen");
		_element = Instantiate(_element);
		ConfirmScreen _script = _element.GetComponent<ConfirmScreen>();
		_script.m_callback = callback;
        // Stored as given and handed back unchanged to the callback, so callers can carry context
        // through the dialog.
        _script.callbackParameters = parameters;
		_script.title.text = Localization.GetText(titleTextKey);
		_script.description.text = Localization.GetText(middleTextKey);
		return _script;
	}

	void Start()
	{
		SetDesign();
		// Back press is routed to ForceClose, which counts as a refusal.
		AppController.AddBack(ForceClose);
	}

	void SetDesign()
	{
		Color color = Color.blue;
		// The header colour comes from the parentalControl feature's topColor entry in the JSON
		// config.
		ColorUtility.TryParseHtmlString(ConfigJSONReader.getFeature("parentalControl").ToString("topColor", ""), out color);
		top.color = color;
	}

	public void OnClick(bool success){
		Close(success);
	}

	/// <summary>
	/// The callback runs before the popup is closed and the object destroyed; with no callback the
	/// dialog still closes.
	/// </summary>
	public void Close(bool success)
	{
        if (success)
        {
            if (m_callback != null)
            {
				m_callback(true, callbackParameters);
            }
        }
        else
        {
            if (m_callback != null)
            {
				m_callback(false, callbackParameters);
            }
        }

        UIMgr.GetInstance().ClosePopup();
		// Unregisters the back handler so a later back press does not reach this destroyed dialog.
		AppController.RemoveBack(ForceClose);
		Destroy(gameObject);
	}

	private void ForceClose()
	{
		this.Close(false);
	}
}
