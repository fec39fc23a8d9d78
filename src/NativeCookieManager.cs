using System.Net;

/// <summary>
/// The cookie store of the native web views, kept in step with the API session so a web page
/// opened in the app is signed in too.
/// </summary>
public class NativeCookieManager
{
	private static NativeCookieManager s_instance;

	public CookieCollection cookies { get; private set; } = new CookieCollection();

	public static NativeCookieManager GetInstance()
	{
		if (s_instance == null)
			s_instance = new NativeCookieManager();
		return s_instance;
	}

	/// <summary>Replaces the store's cookies with a copy of these (null clears them).</summary>
	public void UpdateCookies(CookieCollection newCookies)
	{
		CookieCollection copy = new CookieCollection();
		if (newCookies != null)
			copy.Add(newCookies);
		cookies = copy;
	}

	public void ClearCookies()
	{
		cookies = new CookieCollection();
	}
}
