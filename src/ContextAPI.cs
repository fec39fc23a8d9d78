/*
 * Collects device and app identification into public static fields when Init is called. Before
 * that, every field except game, versionCode and compilationNumber is null. The Android
 * advertising ID, read through Unity's Java bridge, fills idfa, idfv and deviceID alike.
 */
using UnityEngine;

public static class ContextAPI
{
    public static string os;
    public static string deviceModel;
    public static string deviceName;
    public static string deviceType;
    public static string idfa;
    public static string idfv;
    public static string deviceID;
    public static string game = "lk";
    public static string versionCode = string.Empty;
    public static string compilationNumber = string.Empty;

    public static void Init()
    {
        os = SystemInfo.operatingSystem;
        deviceModel = SystemInfo.deviceModel;
        deviceName = SystemInfo.deviceName;
        deviceType = SystemInfo.deviceType.ToString();
        idfa = getAndroidIDFA();
        // idfv and deviceID repeat the advertising ID, so all three are empty when the lookup
        // fails.
        idfv = idfa;
        deviceID = idfv;
        
        versionCode = Application.version;
    }

    //	Obtenemos el "IDFA" en Android (Advertising ID)
    private static string getAndroidIDFA()
    {
        AndroidJavaClass unPla = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject objActivity = unPla.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass clsClie = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
        string str = string.Empty;
        try
        {
            // A failure in the Java call surfaces as AndroidJavaException, which is logged, and
            // the empty string is returned.
            AndroidJavaObject objInfo = clsClie.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", objActivity);
            // A null ID from Java also becomes an empty string.
            str = objInfo.Call<string>("getId") ?? string.Empty;
        }   
        catch(AndroidJavaException e)
        {
			DebugSystem.LogError("getAndroidIDFA", e.Message);
        }
        return str;
    }
}
