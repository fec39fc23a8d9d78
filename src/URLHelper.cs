using System;
using System.Collections.Generic;

/// <summary>
/// Query-string helpers.
/// </summary>
public static class URLHelper
{
	/// <summary>"a=1&amp;b=x%20y" to {a:"1", b:"x y"}; a leading '?' is skipped, a later key replaces an earlier one.</summary>
	public static Dictionary<string, string> QueryToDict(string query)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(query))
			return result;
		foreach (string pair in query.TrimStart('?').Split('&'))
		{
			if (pair.Length == 0)
				continue;
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
			result[Decode(key)] = Decode(value);
		}
		return result;
	}

	/// <summary>The text after the first '?' (without a '#' fragment), or "" when there is none.</summary>
	public static string QueryFromURL(string url)
	{
		if (string.IsNullOrEmpty(url))
			return string.Empty;
		int q = url.IndexOf('?');
		if (q < 0)
			return string.Empty;
		string query = url.Substring(q + 1);
		int hash = query.IndexOf('#');
		return hash < 0 ? query : query.Substring(0, hash);
	}

	public static string RemoveQueryFromURL(string url)
	{
		if (string.IsNullOrEmpty(url))
			return string.Empty;
		int q = url.IndexOf('?');
		return q < 0 ? url : url.Substring(0, q);
	}

	public static Dictionary<string, string> QueryFromURLToDict(string url)
	{
		return QueryToDict(QueryFromURL(url));
	}

	private static string Decode(string text)
	{
		return Uri.UnescapeDataString(text.Replace('+', ' '));
	}
}
