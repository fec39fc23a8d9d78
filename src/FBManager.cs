/*
 * Wraps the Facebook Unity SDK and the Ralrezo platform login in a lazily created singleton; each
 * static method forwards to the underscore-prefixed method on that one instance. Connect
 * initializes the SDK if needed and requests email and user_friends read permissions, and the SDK
 * result is relayed through the static OnFacebookConnect event. LoginPlatform or SignupPlatform
 * then send the current access token and the user's anonymous ID to RalrezoAPI, whose answer is
 * relayed through OnPlatformConnect. The anonymous ID and a child profile of gender, level and age
 * are kept in PlayerPrefs for getSavedChild and getSavedAnonymousID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Belsadex.Bravetor.OnBoarding;

public class FBManager
{

	public OnBoardingManager onBoarding;
    public delegate void OnFacebookConnectDelegate(IResult result);
	/// <summary>
	/// Subscribe before calling Connect, because the relay invokes this event directly, and
	/// invoking an event with no subscribers throws NullReferenceException.
	/// </summary>
	public static event OnFacebookConnectDelegate OnFacebookConnect;

	public delegate void OnPlatformResponseDelegate(bool success, string txt, int[] errors);
	/// <summary>
	/// Same rule as OnFacebookConnect: it needs a subscriber before LoginPlatform or
	/// SignupPlatform.
	/// </summary>
	public static event OnPlatformResponseDelegate OnPlatformConnect;

	private bool facebookConnected;
	private IResult facebookLoginResult;

	private static FBManager m_instance;
	private static string AnonyomousIDKey = "FB_Manager_Anonymous_ID";
	private static string ChildIDKey = "FB_Manager_Child";

    public static FBManager _getInstance()
    {
        if (m_instance == null)
        {
            m_instance = new FBManager();
        }
        return m_instance;
    }

    public static void Init()
	{
		_getInstance()._Init();
	}
	
	public void _Init()
	{

		// FB.Init reports through its callback. ActivateApp runs there only if initialization
		// succeeded, or runs at once when the SDK was already initialized.
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(delegate () {
				// Continue with Facebook SDK
				if (FB.IsInitialized)
				{
					DebugSystem.Log("FB Initiated!");
					FB.ActivateApp();
				}
				else
				{
					DebugSystem.Log("Failed to Initialize the Facebook SDK");
				}
			});
		}
		else
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}
	
	public static void Connect()
	{
		_getInstance()._Connect();
	}
	
	public void _Connect()
	{
		if (!FB.IsInitialized)
			_Init();
        FB.Mobile.RefreshCurrentAccessToken(null);
		var perms = new List<string>(){"email", "user_friends"};
		FB.LogInWithReadPermissions(perms, onFacebookConnect);
	}

	public static void saveImportantInfo(OnBoardingUser user)
	{
		_getInstance()._saveImportantInfo(user);
	}
	public void _saveImportantInfo(OnBoardingUser user)
	{
		// Both values are written before the single PlayerPrefs.Save call that persists them.
		PlayerPrefs.SetString(AnonyomousIDKey, RalrezoManager.GetInstance().user.anonymousID);
		saveChildToPlayerPrefs(user);
		PlayerPrefs.Save();
	}
	
	public static bool isLogged()
	{
		return _getInstance()._isLogged();
	}
	
	public bool _isLogged()
	{
		return FB.IsLoggedIn;
	}
	
	public static string getAuthToken()
	{
		return _getInstance()._getAuthToken();
	}
	
	public string _getAuthToken()
	{
		if (AccessToken.CurrentAccessToken == null)
		{
			return string.Empty;
		}
		return AccessToken.CurrentAccessToken.TokenString;
	}
	
	public static bool isInitialized()
	{
		return _getInstance()._isInitialized();
	}
	
	public bool _isInitialized()
	{
		return FB.IsInitialized;
	}
	
	public static void LoginPlatform()
	{
		_getInstance()._LoginPlatform();
	}
	
	public void _LoginPlatform()
	{
		// The token is an empty string when no access token exists, as _getAuthToken returns.
		RalrezoAPI.getInstance().LoginWithFb(_getAuthToken(), RalrezoManager.GetInstance().user.anonymousID, new onResultRequest(onPlatformConnect));
	}
	
	//Llamar al LoginWithFb con children
	public static void SignupPlatform(Child c)
	{
		_getInstance()._SignupPlatform(c);
	}
	
	public void _SignupPlatform(Child c)
	{
		// Same request as _LoginPlatform, but the child profile is sent along for sign-up.
		RalrezoAPI.getInstance().LoginWithFbWithChildren(_getAuthToken(), RalrezoManager.GetInstance().user.anonymousID, c, new onResultRequest(onPlatformConnect));
	}
	
	public static void Logout()
	{
		_getInstance()._Logout();
	}
	
	public void _Logout()
	{
		if (FB.IsLoggedIn)
		{
			// A logout exception is logged under "Facebook_Logout_Fails" instead of propagating to
			// the caller.
			try
			{
				FB.LogOut();
			}
			catch (Exception e)
			{
                DebugSystem.LogError("Facebook_Logout_Fails", e.Message);
			}
		}
	}

	public static bool userAllreadyLogged()
	{
		// True only from the second sign-in onward: a SigninCount of 1 gives false and 2 gives
		// true.
		return RalrezoManager.GetInstance().user.SigninCount > 1;
	}
	
	private void onFacebookConnect(IResult result)
	{
        OnFacebookConnect(result);
	}
	
	private void onPlatformConnect(bool success, string txt, int[] errors)
	{
        OnPlatformConnect(success, txt, errors);
	}
	
	private void saveChildToPlayerPrefs(OnBoardingUser user)
	{
		// Stored shape is {"CHILD":{"GENDER":…,"LEVEL":…,"AGE":…}}, with gender written as the
		// enum's integer value.
		JSON json = new JSON ();
		JSON json2 = new JSON ();
		json2 ["GENDER"] = (int)user.gender;
		json2 ["LEVEL"] = user.level;
		json2 ["AGE"] = user.age;
		json ["CHILD"] = json2;
		PlayerPrefs.SetString (ChildIDKey, json.serialized);
	}
	
	public static Child getSavedChild()
	{
		// When nothing was saved, the anonymous child's defaults are returned unchanged.
		Child c = Child.getAnonymousChild ();
		if (!PlayerPrefs.HasKey (ChildIDKey))
		{
			return c;
		}
		JSON json = new JSON ();
		json.serialized = PlayerPrefs.GetString (ChildIDKey);
		JSON json2 = json.ToJSON ("CHILD");
		c.age = json2.ToInt ("AGE", 0);
		c.level = json2.ToInt ("LEVEL", 0);
		// A missing GENDER reads as an empty string, which Enum.Parse rejects with an
		// ArgumentException. A numeric string such as "1" parses to the GenderApi value 1.
		string gender = json2.ToString ("GENDER", string.Empty);
		c.gender = (Child.GenderApi)Enum.Parse(typeof(Child.GenderApi), gender);
		return c;
	}
	
	public static string getSavedAnonymousID()
	{
		// PlayerPrefs.GetString returns an empty string when the key was never saved.
		return PlayerPrefs.GetString (AnonyomousIDKey);
	}
}
