using System;
using UnityEngine;

/// <summary>
/// Web view of the LK Live scheduling page. Closing it (the web view's own close, or Hide) raises
/// OnClose once.
/// </summary>
public class AcuitySchedulingWebview : MonoBehaviour
{
    public event Action OnClose;

    private UniWebView m_webView;

    public void Show(string url)
    {
        if (m_webView == null)
        {
            m_webView = gameObject.AddComponent<UniWebView>();
            m_webView.OnWebViewShouldClose += OnWebViewShouldClose;
        }

        m_webView.Load(url);
        m_webView.Show();
    }

    public void Hide()
    {
        if (m_webView == null)
            return;

        m_webView.OnWebViewShouldClose -= OnWebViewShouldClose;
        m_webView.Hide();
        Destroy(m_webView);
        m_webView = null;

        if (OnClose != null)
            OnClose();
    }

    private bool OnWebViewShouldClose(UniWebView webView)
    {
        Hide();
        return true;
    }
}
