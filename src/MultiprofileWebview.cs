using UnityEngine;

/// <summary>
/// The children's profiles page of the parents' area, in an in-app web page
/// (forParents.multiprofileUrl in the config, #USERID# replaced; else the server's
/// "/users/{id}/profiles"). OnDestroy is raised when it closes.
/// </summary>
public class MultiprofileWebview : Webview
{
	public delegate void OnDestroyDelegate();
	public static event OnDestroyDelegate OnDestroy;

	private const string METHOD_CLOSE = "close";

	private static MultiprofileWebview s_instance;

	public bool IsShown { get; private set; }

	public static MultiprofileWebview GetInstance()
	{
		if (s_instance == null)
			s_instance = new GameObject("MultiprofileWebview").AddComponent<MultiprofileWebview>();
		return s_instance;
	}

	public static string GetURL()
	{
		string userId = RalrezoManager.GetInstance().user.id;
		JSON conf = ConfigJSONReader.getForParentsConfig();
		string url = conf != null ? conf.ToString("multiprofileUrl", string.Empty) : string.Empty;
		if (string.IsNullOrEmpty(url))
			url = Config.RalrezoApiDomain + "/users/#USERID#/profiles";
		return url.Replace("#USERID#", userId);
	}

	public void Show()
	{
		if (IsShown)
			return;
		IsShown = true;
		CreateWebview(GetURL(), true, true, false);
		m_webView.OnWebViewShouldClose += OnWebViewShouldClose;
		AppController.AddBack(Close);
	}

	/// <summary>Closes the page, then refreshes the user, whose children the page may have changed.</summary>
	public void Close()
	{
		if (!IsShown)
			return;
		IsShown = false;
		AppController.RemoveBack(Close);
		if (m_webView != null)
			m_webView.OnWebViewShouldClose -= OnWebViewShouldClose;
		DestroyWebview();

		RalrezoAPI.getInstance().GetCurrentUser((success, txt, errors) => { });

		if (OnDestroy != null)
			OnDestroy();
	}

	bool OnWebViewShouldClose(UniWebView webView)
	{
		Close();
		return false;
	}

	protected override void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
	{
		if (message.path == METHOD_CLOSE)
			Close();
	}
}
