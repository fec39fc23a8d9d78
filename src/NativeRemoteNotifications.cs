using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Whether the user lets the app show notifications (the device's setting).
/// </summary>
public static class NativeRemoteNotifications
{
	[DllImport("__Internal")] private static extern bool NativeRemoteNotifications_AreEnabled();

	public static bool AreEnabled()
	{
#if UNITY_IPHONE && !UNITY_EDITOR
		return NativeRemoteNotifications_AreEnabled();
#else
		if (Application.platform != RuntimePlatform.Android)
			return false;

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass compat = new AndroidJavaClass("android.support.v4.app.NotificationManagerCompat");
		AndroidJavaObject manager = compat.CallStatic<AndroidJavaObject>("from", activity);
		return manager != null && manager.Call<bool>("areNotificationsEnabled");
#endif
	}
}
