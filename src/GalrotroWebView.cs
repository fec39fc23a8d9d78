/*
 * Shows the Galrotro payment page in a web view and reports the outcome through one stored
 * callback. Awake keeps a single instance, destroying any earlier one along with its web view.
 * Show blocks input, opens the URL and reads the success and fail callback URLs from config. After
 * each successful page load, the URL without its query is compared against those URLs by
 * case-insensitive suffix. A match calls the callback and tears down the web view. Closing the web
 * view reports failure, while a GoBack message from the page only destroys it without calling
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GalrotroWebView: Webview
{
	public delegate void OnSubscriptionEnded(bool success, string status_response);
	const string METHOD_GOBACK = "GoBack";

	private OnSubscriptionEnded _callback;

	private static GalrotroWebView instance;

	private string oldURL;

	private string successURL;
	private string failURL;

	public static GalrotroWebView GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		if(GalrotroWebView.instance != null)
		{
			instance.DestroyWebview();
			Destroy(instance.gameObject);
		}
		GalrotroWebView.instance = this;
	}

	public void Show(string url, OnSubscriptionEnded callback)
	{
		AppController.SetInputBlocked(true);

		// Each Show replaces the callback, so only the latest caller is notified.
		_callback = callback;
		
		CreateWebview(url, true, true, false);
		m_webView.insets = new UniWebViewEdgeInsets(0,0,0,0);

		oldURL = ConfigJSONReader.getFeature("galrotro").ToString("urlCallback", string.Empty);

		successURL = ConfigJSONReader.getFeature("galrotro").ToString("urlCallbackSuccess",string.Empty);
		failURL = ConfigJSONReader.getFeature("galrotro").ToString("urlCallbackFail",string.Empty);

		SubscribeEvents();
	}

	void SubscribeEvents()
	{
		m_webView.OnLoadComplete += OnLoadComplete;
		m_webView.OnWebViewShouldClose += OnWebViewShouldClose;
	}

	void UnSubscribeEvents()
	{
		m_webView.OnLoadComplete -= OnLoadComplete;
	}

	void OnLoadComplete (UniWebView webView, bool success, string errorMessage)
	{
		if (success)
		{
			// The query is stripped before matching, so ".../done?x=1" matches a success URL
			// ending in "done".
			string url = URLHelper.RemoveQueryFromURL(webView.currentUrl);
			Dictionary<string, string> dicQuery = URLHelper.QueryFromURLToDict(webView.currentUrl);

			// An empty success or fail URL in config never matches, so the page keeps loading
			// without a result.
			if(!string.IsNullOrEmpty(successURL) && url.ToLower().EndsWith(successURL.ToLower()))
			{
				SubscriptionEnded(true, string.Empty);
				DestroyWebview();
				UnSubscribeEvents();
				return;
			}
			else if(!string.IsNullOrEmpty(failURL) && url.ToLower().EndsWith(failURL.ToLower()))
			{
				string status;
				// Forwards the page's "status" query value as the failure reason, or an empty
				// string when it is absent.
				if(!dicQuery.TryGetValue("status", out status))
				{
					status = string.Empty;
				}
				
				SubscriptionEnded(false, status);
				DestroyWebview();
				UnSubscribeEvents();
				return;
			}
		}
	}

	/// <summary>
	/// Releases input, reports a failure with a fixed message, and returns true so the web view is
	/// allowed to close.
	/// </summary>
	bool OnWebViewShouldClose(UniWebView webView)
	{
		AppController.SetInputBlocked(false);

		_callback(false, "Close the webview");
		UnSubscribeEvents();
		return true;
	}

	void SubscriptionEnded(bool result, string status_response)
	{
		DebugSystem.Log("subscription galrotro ended");
		_callback(result, status_response);
	}
	
	/// <summary>
	/// Only messages whose path is "GoBack" are handled. Any other message is ignored.
	/// </summary>
	protected override void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
	{
		if (message.path == METHOD_GOBACK)
		{
			GoBack();
		}
	}

	void GoBack()
	{
		DestroyWebview();
		UnSubscribeEvents();
	}
}
