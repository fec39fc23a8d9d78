using System;
using UnityEngine;

/// <summary>
/// The help centre (Zendesk) in an in-app web page. Create().Show(url, onClose); onClose (may be
/// null) runs once the page is closed by its back or close button, or by the page's
/// "uniwebview://close" message.
/// </summary>
public class ZendeskWebViewController : Webview
{
	private const string METHOD_CLOSE = "close";

	private Action m_onClose;

	public static ZendeskWebViewController Create()
	{
		return new GameObject("ZendeskWebViewController").AddComponent<ZendeskWebViewController>();
	}

	/// <summary>
	/// The help centre's address: forParents.zendeskUrl in the config, else the server's "/support".
	/// Adding "/requests/new" gives the contact form.
	/// </summary>
	public static string GetZendeskURL()
	{
		JSON conf = ConfigJSONReader.getForParentsConfig();
		string url = conf != null ? conf.ToString("zendeskUrl", string.Empty) : string.Empty;
		if (string.IsNullOrEmpty(url))
			url = Config.RalrezoApiDomain + "/support";
		return url.TrimEnd('/');
	}

	public void Show(string url, Action onClose)
	{
		m_onClose = onClose;
		CreateWebview(url, true, true, true);
		m_webView.OnWebViewShouldClose += OnWebViewShouldClose;
		AppController.AddBack(Close);
	}

	public void Close()
	{
		AppController.RemoveBack(Close);
		if (m_webView != null)
			m_webView.OnWebViewShouldClose -= OnWebViewShouldClose;
		DestroyWebview();
		Destroy(gameObject);

		Action onClose = m_onClose;
		m_onClose = null;
		if (onClose != null)
			onClose();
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
