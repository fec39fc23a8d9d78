using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Whether another app is on the device: by its package on Android, by its URL scheme on iOS.
/// </summary>
public static class AppInstalled
{
	[DllImport("__Internal")] private static extern bool AppInstalled_CanOpenURL(string url);

	public static bool IsAppInstalled(string iosScheme, string androidPkg)
	{
#if UNITY_IPHONE && !UNITY_EDITOR
		return AppInstalled_CanOpenURL(iosScheme);
#else
		if (Application.platform != RuntimePlatform.Android || string.IsNullOrEmpty(androidPkg))
			return false;

		// The package manager gives a launch intent for the package only when it is installed.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", androidPkg);
		return intent != null && intent.Call<string>("getPackage") == androidPkg;
#endif
	}
}
