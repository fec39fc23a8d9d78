/*
 * Static helpers that hand text or links to external sharing targets: the Facebook SDK, the
 * Android send intent through JNI, and a WhatsApp URL scheme. The Facebook path reads the link
 * base and preview image from the share feature's payment config and appends the current user's id
 * to the link.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.SceneManagement;

public class SocialShare : MonoBehaviour
{
	private static InitDelegate SDKInitSucceeded = null;

	public static void ShareOnFacebook(string title, string description, string url, FacebookDelegate<IShareResult> onShare ) {

		if( !FB.IsInitialized ) {
			// Initialize the Facebook SDK
			FB.Init(() => {
				if (FB.IsInitialized) {
					// Signal an app activation App Event
					FB.ActivateApp();
				} else {
					DebugSystem.LogError("Facebook SDK Init failed", "Failed to Initialize the Facebook SDK");
					return;
				}
			});
		}
		// The configured base and the user id are joined directly with no separator, so the base
		// must end where the id belongs; System.Uri throws UriFormatException if either config
		// value is not an absolute URI.
		string link = ConfigJSONReader.getFeature("share").ToJSON("payment").ToString("shareFBLink", "") + RalrezoManager.GetInstance().user.id;
		FB.ShareLink(
			new System.Uri(link), 
			Localization.GetText("subscription.sharelove.shareFBTitle"),
			Localization.GetText("subscription.sharelove.shareFBBody"),
			new System.Uri(ConfigJSONReader.getFeature("share").ToJSON("payment").ToString("shareFBImage", "") ), 
			onShare
			);

	}

	public static void ShareOnOther(string text) {
		// Builds a plain-text ACTION_SEND intent, reading the action and extra key names from the
		// Java Intent class instead of hard-coding them.
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
		
		// Starting the intent from Unity's current activity relies on the Android runtime, so this
		// path only works when running on Android.
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
	}

	public static void ShareOnWhatsapp(string text) {
		// The text is appended to the whatsapp scheme URL as given, and OpenURL passes it to
		// whichever app handles that scheme.
		Application.OpenURL("whatsapp://send?text="+text);
	}

}
