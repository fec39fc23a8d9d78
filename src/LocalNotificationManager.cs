/*
 * Schedules an Android local notification by passing title, body and a delay to a static Java
 * plugin method through AndroidJavaClass; both AddNotification overloads go through a lazily
 * created singleton.
 */
using UnityEngine;

public class LocalNotificationManager {

	private static LocalNotificationManager m_instance;

	private static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
	private static string mainActivityClassName = "es.belsadex.UnityPlayerOverride";

	public static LocalNotificationManager GetInstance(){
		if (m_instance == null) {
			m_instance = new LocalNotificationManager();
		}
		return m_instance;
	}

	public static void AddNotification(string title, string body, int ticks){
		System.DateTime date = new System.DateTime(ticks);
		
		GetInstance().sendAndroid(title, body, date);
	}
	public static void AddNotification(string title, string body, System.DateTime time){		
		GetInstance().sendAndroid(title, body, time);
	}

	private void sendAndroid(string title, string body, System.DateTime time){
		Debug.Log ("add notification for " + time.ToShortTimeString ());
		
		System.TimeSpan tm = time - System.DateTime.Now;
		
		AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
		if (jc != null){
			// Seconds from now to the target time, truncated and sent in milliseconds; a past time
			// gives a negative delay.
			long delay = (long)tm.TotalSeconds;
			int smallIconResourceId = 1;
			int iconResourceId = 1;
			int colorId = 1;
			int isSealed = 0;
			Color32 led_neutro = new Color32( 147,147,147,255 );
			string ICON_NAME_DEFAULT = "ic_stat_onesignal_default";

			// The LED colour is packed as r*65536+g*256+b, here 147*65536+147*256+147 = 9671571.
			jc.CallStatic ("SetNotification", 1, delay * 1000, title, body, body, smallIconResourceId, iconResourceId, colorId, "", ICON_NAME_DEFAULT, led_neutro.r * 65536 + led_neutro.g * 256 + led_neutro.b, isSealed, mainActivityClassName);
		}
	}

}
