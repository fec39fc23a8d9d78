// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a device with no Facebook account unless a test's own call adds one; init succeeds, login without an account and sharing come back cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
	public interface IShareResult : IResult { string PostId { get; } }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		internal AccessToken(string token, IEnumerable<string> permissions) { TokenString = token; Permissions = permissions; }
	}

	// A login, refresh or share answer: cancelled, an error, or (a login with an account) its access token.
	internal class Result : ILoginResult, IAccessTokenRefreshResult, IShareResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public string PostId { get { return null; } }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
		public static string AppId { get; private set; }

		// Stand-in only: every call made, for tests.
		public static readonly List<string> StandIn_Calls = new List<string>();

		static Result Cancel(string error)
		{
			return new Result { Cancelled = error == null, Error = error, RawResult = "{\"cancelled\":true}", ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } };
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			StandIn_Calls.Add("Init");
			StandInLoop.Next(() => { IsInitialized = true; if (onInitComplete != null) onInitComplete(); });
		}

		// Stand-in only: back to a fresh, uninitialised SDK on a device with no account.
		public static void StandIn_Reset() { IsInitialized = false; AccessToken.CurrentAccessToken = null; StandIn_Calls.Clear(); account = null; }

		// The device's Facebook account (its token), or null.
		static string account;

		// Stand-in only: the device gets a Facebook account; each login from now on answers with its access token.
		public static void StandIn_AddAccount(string token) { account = token; }

		public static void ActivateApp() { StandIn_Calls.Add("ActivateApp"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			StandIn_Calls.Add("LogInWithReadPermissions");
			StandInLoop.Next(() =>
			{
				Result result = Cancel(null);
				if (account != null)
				{
					AccessToken.CurrentAccessToken = new AccessToken(account, permissions);
					result = new Result { AccessToken = AccessToken.CurrentAccessToken, RawResult = "{\"access_token\":\"" + account + "\"}", ResultDictionary = new Dictionary<string, object> { { "access_token", account } } };
				}
				if (callback != null) callback(result);
			});
		}

		public static void LogOut() { StandIn_Calls.Add("LogOut"); AccessToken.CurrentAccessToken = null; }

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			StandIn_Calls.Add("ShareLink " + contentURL);
			StandInLoop.Next(() => { if (callback != null) callback(Cancel(null)); });
		}

		public static class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
			{
				StandIn_Calls.Add("RefreshCurrentAccessToken");
				StandInLoop.Next(() => { if (callback != null) callback(Cancel("No Facebook account")); });
			}
		}
	}
}
