/*
 * Reads a UXCam app key from the feature config and passes session-recording calls on to UXCamSDK.
 * Init starts the SDK at most once, and only when a non-empty key is found, then tags the current
 * user. User refreshes and events are dropped until that start succeeds. Sensitive mode and screen
 * names are passed on whether or not the SDK has started.
 */
using UnityEngine;
using System.Collections.Generic;

public class UXCamMgr : ILogicMgr
{
    //-----------------------------------------------
    private string m_appKey;
    /// <summary>
    /// Set once UXCamSDK.Init has run, and never cleared. It gates RefreshUser and SendEvent.
    /// </summary>
    private bool m_initialized;
    //-----------------------------------------------
    private const string FEATURE_UXCAM = "UXCam";
    private const string FEATURE_KEY_APPKEY = "appKey";
    //-----------------------------------------------

    //-----------------------------------------------
    public UXCamMgr()
    {
        
    }
    //-----------------------------------------------

    //-----------------------------------------------
    public static UXCamMgr GetInstance()
    {
        return AppMgr.GetInstance().GetUXCamMgr();
    }
    //-----------------------------------------------

    //-----------------------------------------------
    public void Init()
    {
        // The config is read on every Init call, so a later call can still start the SDK if the
        // key appears afterwards.
        FetchConfig();

        if (!string.IsNullOrEmpty(m_appKey) && !m_initialized)
        {
            UXCamSDK.Init(m_appKey);

            m_initialized = true;

            RefreshUser();
        }
    }

    public void RefreshUser()
    {
        User user = RalrezoManager.GetInstance().user;

        // With no logged-in user nothing is sent, and RefreshUser must be called again once a user
        // exists.
        if(user != null && m_initialized)
        {
            UXCamSDK.SetUser(user.id);
        }
    }

    public void SendEvent(string name, Dictionary<string, object> data)
    {
        if (m_initialized)
        {
            UXCamSDK.AddTag(name, data);
        }
    }

    public void EnableSensitiveMode()
    {
        UXCamSDK.SensitiveMode(true);
    }

    public void DisableSensitiveMode()
    {
        UXCamSDK.SensitiveMode(false);
    }

    public void SetScreenName(string name)
    {
        UXCamSDK.SetScreenName(name);
    }
    //-----------------------------------------------

    //-----------------------------------------------
    private void FetchConfig()
    {
        JSON featureJSON = ConfigJSONReader.getFeature(FEATURE_UXCAM);

        if (featureJSON != null)
        {
            // If the feature or the key is missing, m_appKey keeps its previous value, which
            // starts as null, so Init skips starting the SDK.
            if (featureJSON.fields.ContainsKey(FEATURE_KEY_APPKEY))
            {
                m_appKey = featureJSON.ToString(FEATURE_KEY_APPKEY, string.Empty);
            }
        }
    }
    //-----------------------------------------------

}
