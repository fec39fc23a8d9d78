/*
 * Wraps a OneSignalManager that Start creates and initializes, and forwards registration and
 * identification calls to it. Each push it reports is logged to analytics as an open and switches
 * sourcePushNotification from "Organic" to "Push Notification". The payload is then passed on to
 * OnPushNotification subscribers. Start must run before the other methods, since they use the
 * manager it creates.
 */
using System.Collections.Generic;
using System;
using Belsadex.Bravetor.Analytics;


public class PushNotificationsMgr : ILogicMgr
{
	OneSignalManager m_oneSignalMgr;
	public string sourcePushNotification = "Organic";


	public static PushNotificationsMgr GetInstance()
	{
		return AppMgr.GetInstance().GetPushNotificationsMgr();
	}

	public string PushID 
	{ 
		get 
		{ 
			return OneSignalManager.pushID; 
		} 
	}

	// Use this for initialization
	public override void Start() 
	{
		m_oneSignalMgr = new OneSignalManager();
		m_oneSignalMgr.Init();
		// Subscribing after Init means OnPush only receives pushes that the manager raises from
		// this point on.
		m_oneSignalMgr.OnPushNotification += OnPush;
	}

	public void IdentifyInPushNotificationSystem()
	{
		m_oneSignalMgr.IdentifyInPushNotificationSystem();
	}

	public void OnPush(Dictionary<string, object> data)
	{
		Belsadex.Bravetor.Analytics.Events.PushNotification.PushOpen(PushID);
		sourcePushNotification = "Push Notification";

		if (OnPushNotification != null)
			OnPushNotification(data);
	}

	public void RegisterForPushNotifications()
	{
		m_oneSignalMgr.RegisterForPushNotifications();
	}

	public event Action<Dictionary<string,object>> OnPushNotification;
}
