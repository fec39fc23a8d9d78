/*
 * Declares native UXCam entry points that are resolved through __Internal, next to public static
 * methods that UXCamMgr calls. As written, the public methods return without calling the native
 * functions.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class UXCamSDK
{
    [DllImport("__Internal")] private static extern void UXCam_Init(string publicKey);
    [DllImport("__Internal")] private static extern void UXCam_SetUser(string userId);
    /// <summary>
    /// The native tag call takes its data as a JSON string, while the public AddTag takes a
    /// dictionary.
    /// </summary>
    [DllImport("__Internal")] private static extern void UXCam_AddTag(string tag, string jsonData);
    [DllImport("__Internal")] private static extern void UXCam_SetScreenName(string name);
    [DllImport("__Internal")] private static extern void UXCam_HideSensitiveScreen(bool enabled);

    public static void Init(string appKey)
    {
    }

    public static void SetUser(string userId)
    {
    }

    public static void AddTag(string tag, Dictionary<string, object> data)
    {
    }

    public static void SensitiveMode(bool enabled)
    {
    }

    public static void SetScreenName(string screenName)
    {
    }
}
