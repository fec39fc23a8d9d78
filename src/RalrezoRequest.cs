using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

/// <summary>
/// One HTTP request to the server, fired by the constructor through the engine's web request. The
/// answer comes back on the main thread: ok(body, cb) on a 2xx status, else
/// fail(body or "", cb). With an api, its session cookies go out (unless
/// RalrezoAPI.ShouldIgnoreSendCookie) and the answer's cookies are stored (unless
/// RalrezoAPI.ShouldIgnoreReceivedCookie), both only for the API's host and RalrezoAPI.validDomains.
/// A network error, a timeout or a 5xx answer is tried again, up to retries attempts in all.
/// headersCb, when given, gets the answer's headers as a JSON object (e.g. "ETag") after ok/fail ran;
/// json says whether the request and its answer are JSON (false for plain files).
/// </summary>
public class RalrezoRequest
{
	/// <summary>Time allowed for one attempt, in milliseconds.</summary>
	public static int TimeoutMs = 5000;
	/// <summary>Wait before a new attempt, in milliseconds (times the attempt number).</summary>
	public static int RetryDelayMs = 300;

	private readonly RalrezoAPI m_api;
	private readonly string m_url;
	private readonly string m_method;
	private readonly string m_body;
	private readonly int m_attempts;
	private readonly bool m_json;
	private readonly string m_cookieHeader;
	private readonly onResultRequest m_cb;
	private readonly onResultDelegate m_ok;
	private readonly onResultDelegate m_fail;
	private readonly onResultRequest m_headersCb;

	public RalrezoRequest(RalrezoAPI api, string url, JSON body, onResultRequest cb, onResultDelegate ok, onResultDelegate fail, string method)
		: this(api, url, body, cb, ok, fail, method, 1, null, true)
	{
	}

	public RalrezoRequest(RalrezoAPI api, string url, JSON body, onResultRequest cb, onResultDelegate ok, onResultDelegate fail, string method, int retries)
		: this(api, url, body, cb, ok, fail, method, retries, null, true)
	{
	}

	public RalrezoRequest(RalrezoAPI api, string url, JSON body, onResultRequest cb, onResultDelegate ok, onResultDelegate fail, string method, int retries, onResultRequest headersCb, bool json)
	{
		m_api = api;
		m_url = url;
		m_method = string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant();
		m_body = body != null && m_method != "GET" && m_method != "HEAD" ? body.serialized : null;
		m_attempts = Math.Max(1, retries);
		m_json = json;
		m_cb = cb;
		m_ok = ok;
		m_fail = fail;
		m_headersCb = headersCb;
		// The cookies are read now, on the caller's thread, so a later change does not race the request.
		m_cookieHeader = CookiesToSend();

		DebugSystem.Log("RalrezoRequest " + m_method + " " + m_url);
		Send();
	}

	private bool IsCookieHost(Uri uri)
	{
		string host = uri.Host.ToLowerInvariant();
		Uri apiUri;
		if (Uri.TryCreate(Config.RalrezoApiDomain, UriKind.Absolute, out apiUri) && apiUri.Host.ToLowerInvariant() == host)
			return true;
		foreach (string domain in RalrezoAPI.validDomains)
		{
			if (host == domain || host.EndsWith("." + domain))
				return true;
		}
		return false;
	}

	private string CookiesToSend()
	{
		Uri uri;
		if (m_api == null || m_api.COOKIES == null || m_api.COOKIES.Count == 0 || RalrezoAPI.ShouldIgnoreSendCookie(m_url)
		    || !Uri.TryCreate(m_url, UriKind.Absolute, out uri) || !IsCookieHost(uri))
			return null;
		List<string> pairs = new List<string>();
		foreach (Cookie cookie in m_api.COOKIES)
		{
			if (!cookie.Expired)
				pairs.Add(cookie.Name + "=" + cookie.Value);
		}
		return pairs.Count > 0 ? string.Join("; ", pairs) : null;
	}

	private void Send()
	{
		Attempt(1);
	}

	/// <summary>
	/// One attempt through the engine's web request; its answer comes back on the main thread.
	/// </summary>
	private void Attempt(int attempt)
	{
		UnityWebRequest request = new UnityWebRequest(m_url, m_method, new DownloadHandlerBuffer(), null);
		if (m_body != null)
			request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(m_body)) { contentType = "application/json" };
		request.timeout = Math.Max(1, TimeoutMs / 1000);
		if (m_json)
			request.SetRequestHeader("Accept", "application/json");
		if (m_cookieHeader != null)
			request.SetRequestHeader("Cookie", m_cookieHeader);
		request.SendWebRequest().completed += (op) => Answered(request, attempt);
	}

	private void Answered(UnityWebRequest request, int attempt)
	{
		int status = request.isNetworkError ? 0 : (int)request.responseCode;
		if (status == 0)
			DebugSystem.LogWarning("RalrezoRequest " + m_method + " " + m_url + " attempt " + attempt + " failed: " + request.error);
		// A client error (4xx) is the server's answer and is not tried again.
		if ((status == 0 || status >= 500) && attempt < m_attempts)
		{
			if (RetryDelayMs <= 0)
				Attempt(attempt + 1);
			else
				Task.Delay(RetryDelayMs * attempt).ContinueWith(t => RalrezoManager.RunOnMainThread(() => Attempt(attempt + 1)));
			return;
		}

		RalrezoRequestState state = new RalrezoRequestState();
		state.data = request.downloadHandler.data ?? new byte[0];
		state.Message = Encoding.UTF8.GetString(state.data);
		state.Result = status >= 200 && status < 300;
		state.ErrorCodes = state.Result ? new int[0] : new int[] { status };
		JSON headers = new JSON();
		List<string> setCookies = new List<string>();
		Dictionary<string, string> received = request.GetResponseHeaders();
		if (received != null)
		{
			foreach (KeyValuePair<string, string> header in received)
			{
				if (header.Key == "STATUS")
					continue;
				headers[header.Key] = header.Value;
				if (header.Key.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
					setCookies.Add(header.Value);
			}
		}
		Answer(state, setCookies, headers.serialized);
	}

	/// <summary>
	/// Runs on the main thread: stores the answer's cookies, then hands the answer over.
	/// </summary>
	private void Answer(RalrezoRequestState state, List<string> setCookies, string headers)
	{
		StoreCookies(setCookies);
		try
		{
			if (state.Result)
			{
				if (m_ok != null)
					m_ok(state.Message ?? string.Empty, m_cb);
			}
			else
			{
				if (m_fail != null)
					m_fail(state.Message ?? string.Empty, m_cb);
			}
		}
		finally
		{
			if (m_headersCb != null)
				m_headersCb(state.Result, headers, state.ErrorCodes);
		}
	}

	/// <summary>
	/// Answer cookies replace the stored ones of the same name; the rest are kept.
	/// </summary>
	private void StoreCookies(List<string> setCookies)
	{
		Uri uri;
		if (m_api == null || setCookies.Count == 0 || RalrezoAPI.ShouldIgnoreReceivedCookie(m_url)
		    || !Uri.TryCreate(m_url, UriKind.Absolute, out uri) || !IsCookieHost(uri))
			return;
		CookieContainer container = new CookieContainer();
		foreach (string header in setCookies)
		{
			try
			{
				container.SetCookies(uri, header);
			}
			catch (Exception e)
			{
				DebugSystem.LogWarning("RalrezoRequest: bad cookie (" + e.Message + ")");
			}
		}
		// A cookie sent again replaces the stored one; sent already expired, it removes it.
		HashSet<string> names = new HashSet<string>();
		foreach (string header in setCookies)
		{
			int eq = header.IndexOf('=');
			if (eq > 0)
				names.Add(header.Substring(0, eq).Trim());
		}
		CookieCollection received = container.GetAllCookies();

		CookieCollection merged = new CookieCollection();
		if (m_api.COOKIES != null)
		{
			foreach (Cookie old in m_api.COOKIES)
			{
				if (!names.Contains(old.Name))
					merged.Add(old);
			}
		}
		foreach (Cookie cookie in received)
		{
			if (!cookie.Expired)
				merged.Add(cookie);
		}
		m_api.COOKIES = merged;
	}
}
