using UnityEngine;

/// <summary>
/// Base of the in-app web pages: owns one UniWebView on a child object, made by CreateWebview
/// and removed by DestroyWebview. Messages the page sends ("uniwebview://...") reach
/// OnReceivedMessage.
/// </summary>
public abstract class Webview : MonoBehaviour
{
	protected UniWebView m_webView;

	/// <summary>
	/// Loads url full screen. show: show it as soon as the page has loaded; backButton: the
	/// device's back button closes it; toolBar: show the navigation bar.
	/// </summary>
	protected void CreateWebview(string url, bool show, bool backButton, bool toolBar)
	{
		DestroyWebview();

		GameObject go = new GameObject("WebView");
		go.transform.SetParent(transform, false);
		m_webView = go.AddComponent<UniWebView>();
		m_webView.insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
		m_webView.autoShowWhenLoadComplete = show;
		m_webView.backButtonEnable = backButton;
		m_webView.toolBarShow = toolBar;
		m_webView.OnReceivedMessage += OnReceivedMessage;
		m_webView.Load(url);
	}

	protected void DestroyWebview()
	{
		if (m_webView == null)
			return;

		m_webView.OnReceivedMessage -= OnReceivedMessage;
		m_webView.Hide();
		Destroy(m_webView.gameObject);
	}

	protected virtual void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
	{
	}
}
