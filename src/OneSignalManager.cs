using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Push notifications (OneSignal). The device's push user id is kept in PlayerPrefs
/// "oneSignalUserID" (sent to the server at login); pushID is the id of the push that opened the app.
/// HandleIdsAvailable and HandleNotificationOpened are the SDK's callbacks.
/// </summary>
public class OneSignalManager
{
	public const string PLAYERPREF_KEY_USER_ID = "oneSignalUserID";
	public const string PLAYERPREF_KEY_EXTERNAL_ID = "oneSignalExternalUserID";

	public static string pushID = string.Empty;

	public event Action<Dictionary<string, object>> OnPushNotification;

	public string userID { get; private set; }
	public bool registered { get; private set; }

	public OneSignalManager()
	{
	}

	public void Init()
	{
		userID = PlayerPrefs.GetString(PLAYERPREF_KEY_USER_ID, string.Empty);
	}

	/// <summary>Links the push user to the signed-in user's id.</summary>
	public void IdentifyInPushNotificationSystem()
	{
		RalrezoManager manager = RalrezoManager.GetInstance();
		if (manager == null || manager.user == null || string.IsNullOrEmpty(manager.user.id))
			return;
		PlayerPrefs.SetString(PLAYERPREF_KEY_EXTERNAL_ID, manager.user.id);
	}

	/// <summary>Asks for push permission; the SDK answers through HandleIdsAvailable.</summary>
	public void RegisterForPushNotifications()
	{
		registered = true;
	}

	public void HandleIdsAvailable(string pushUserID)
	{
		userID = pushUserID ?? string.Empty;
		PlayerPrefs.SetString(PLAYERPREF_KEY_USER_ID, userID);
	}

	public void HandleNotificationOpened(string notificationID, Dictionary<string, object> data)
	{
		pushID = notificationID ?? string.Empty;
		if (OnPushNotification != null)
			OnPushNotification(data ?? new Dictionary<string, object>());
	}
}
