// Stand-in for the UniWebView plug-in (UniWebView, UniWebViewMessage, UniWebViewEdgeInsets): keeps the URL it loads and reports each page as loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;
	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) { top = aTop; left = aLeft; bottom = aBottom; right = aRight; }
}

public struct UniWebViewMessage
{
	public string rawMessage { get; private set; }
	public string scheme { get; private set; }
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }

	// Parses "scheme://path?key=value&...".
	public UniWebViewMessage(string rawMessage) : this()
	{
		this.rawMessage = rawMessage;
		args = new Dictionary<string, string>();
		int s = rawMessage.IndexOf("://", StringComparison.Ordinal);
		scheme = s >= 0 ? rawMessage.Substring(0, s) : string.Empty;
		string rest = s >= 0 ? rawMessage.Substring(s + 3) : rawMessage;
		int q = rest.IndexOf('?');
		path = Uri.UnescapeDataString(q >= 0 ? rest.Substring(0, q) : rest);
		if (q < 0) return;
		foreach (string pair in rest.Substring(q + 1).Split('&'))
		{
			if (pair.Length == 0) continue;
			int e = pair.IndexOf('=');
			string k = Uri.UnescapeDataString(e >= 0 ? pair.Substring(0, e) : pair);
			args[k] = e >= 0 ? Uri.UnescapeDataString(pair.Substring(e + 1)) : string.Empty;
		}
	}
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadCompleteDelegate OnLoadComplete;
	public event LoadBeginDelegate OnLoadBegin;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public bool loadOnStart;
	public bool autoShowWhenLoadComplete;
	public bool backButtonEnable = true;
	public bool toolBarShow;
	public bool immersiveMode = true;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

	public string currentUrl { get; private set; }
	// Stand-in only: whether the view is on screen, and the scripts it was asked to run.
	public bool StandIn_Shown { get; private set; }
	public readonly List<string> StandIn_Scripts = new List<string>();
	readonly List<string> schemes = new List<string> { "uniwebview" };

	void Start()
	{
		if (loadOnStart) Load();
	}

	public void Load() { Load(url); }

	// Loads a URL: OnLoadBegin at once, OnLoadComplete (success) on the next frame.
	public void Load(string aUrl)
	{
		url = aUrl;
		currentUrl = aUrl;
		if (OnLoadBegin != null) OnLoadBegin(this, aUrl);
		StandInLoop.Next(() =>
		{
			if (this == null || currentUrl != aUrl) return;
			if (autoShowWhenLoadComplete) Show();
			if (OnLoadComplete != null) OnLoadComplete(this, true, null);
		});
	}

	public void LoadHTMLString(string htmlString, string baseUrl) { Load(baseUrl); }
	public void Reload() { Load(currentUrl); }
	public void Stop() { }
	public void Show(bool fade = false, int direction = 0, float duration = 0.4f, Action finishAction = null) { StandIn_Shown = true; if (finishAction != null) finishAction(); }
	public void Hide(bool fade = false, int direction = 0, float duration = 0.4f, Action finishAction = null) { StandIn_Shown = false; if (finishAction != null) finishAction(); }
	public void CleanCache() { }
	public void AddUrlScheme(string scheme) { if (!schemes.Contains(scheme)) schemes.Add(scheme); }
	public void RemoveUrlScheme(string scheme) { schemes.Remove(scheme); }
	public void SetShowSpinnerWhenLoading(bool show) { }
	public void SetSpinnerLabelText(string text) { }
	public void SetTransparentBackground(bool transparent = true) { }
	public void SetBackgroundColor(Color color) { }
	public bool CanGoBack() { return false; }
	public void GoBack() { }

	public void EvaluatingJavaScript(string javaScript)
	{
		// No script runs here: each one is only recorded, and OnEvalJavaScriptFinished gets an
		// empty result at once, while the real view answers with the script's result after running
		// it.
		StandIn_Scripts.Add(javaScript);
		if (OnEvalJavaScriptFinished != null) OnEvalJavaScriptFinished(this, string.Empty);
	}

	// Stand-in only: the page navigates to a URL (a link or a redirect); a URL in one of the listened schemes raises OnReceivedMessage instead.
	public void StandIn_Navigate(string aUrl)
	{
		int s = aUrl.IndexOf("://", StringComparison.Ordinal);
		if (s > 0 && schemes.Contains(aUrl.Substring(0, s)))
		{
			if (OnReceivedMessage != null) OnReceivedMessage(this, new UniWebViewMessage(aUrl));
			return;
		}
		Load(aUrl);
	}

	// Stand-in only: the user presses the back/close button; the view is closed if OnWebViewShouldClose allows it.
	public bool StandIn_Close()
	{
		bool close = OnWebViewShouldClose == null || OnWebViewShouldClose(this);
		if (close) Destroy(this);
		return close;
	}
}
