/*
 * Turns a URL or a query string into a deeplink, pulling the deeplink_id and action parameters out
 * from the rest, which stay readable through GetParam.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Deeplink
{
	private const string DEEPLINK_ID_PARAM = "deeplink_id";
	private const string ACTION_PARAM = "action";

	public bool opened = false;

	private Dictionary<string, string> m_parameters;

	private string m_deeplinkID;
	private string m_action;

	private Deeplink(string query)
	{
		m_parameters = URLHelper.QueryToDict(query);

		if (m_parameters.TryGetValue(DEEPLINK_ID_PARAM, out m_deeplinkID))
		{
			m_parameters.Remove(DEEPLINK_ID_PARAM);		
		}

		if (m_parameters.TryGetValue(ACTION_PARAM, out m_action))
		{
			m_parameters.Remove(ACTION_PARAM);		
		}
	}

	public string DeeplinkID
	{
		get { return m_deeplinkID; }
	}

	public string Action
	{
		get { return m_action; }
	}


	public static Deeplink CreateWithURL(string url)
	{
		return CreateWithQuery(URLHelper.QueryFromURL(url));
	}


	public static Deeplink CreateWithQuery(string query)
	{
		Deeplink deeplink = new Deeplink(query);

		// The id alone doesn't count: a query of only deeplink_id=5 leaves no action and no
		// remaining parameters, so null is returned.
		if (!string.IsNullOrEmpty(deeplink.Action) || deeplink.HasParams())
		{
			return deeplink;
		}

		return null;
	}

	public bool HasParams()
	{
		return m_parameters.Count > 0;
	}

	public string GetParam(string key)
	{
		if (m_parameters.ContainsKey(key))
		{
			return m_parameters[key];
		}

		return null;
	}

	public string GetParam(string key, string defaultValue)
	{
		// Falls back only when the key is absent; a value that is present but empty is returned as
		// is.
		string value =  GetParam(key);
		if (value != null)
		{
			return value;
		}

		return defaultValue;
	}
}
