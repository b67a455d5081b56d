using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SocialPlatforms;

using MinimalJson;

#if UNITY_IOS
using UnityEngine.iOS;
using UnityEngine.SocialPlatforms.GameCenter;
#endif

public class LocalPushManager : MonoBehaviour {
	static private LocalPushManager _sharedInstance;

#if UNITY_ANDROID
	AndroidJavaObject curActivity;
#endif

	public static LocalPushManager GetSharedInstance()	{
		if (_sharedInstance == null)
		{
			GameObject gameObject = new GameObject("LocalPushManager");
			DontDestroyOnLoad(gameObject);
			_sharedInstance = gameObject.AddComponent<LocalPushManager>();
		}
		return _sharedInstance;
	}

	void Awake() {
#if UNITY_ANDROID
		curActivity = new AndroidJavaObject("com.drarolio.androidLocalPush.AlarmReceive");
#endif
	}

	public void iOS_LocalPushRegist()
	{
#if UNITY_IOS
		var notificationOptions = LocalNotificationType.Alert | LocalNotificationType.Badge | LocalNotificationType.Sound;
		//Notification Registration Request	
		NotificationServices.RegisterForNotifications (notificationOptions);		
#endif
	}

	public void SetLocalNotification(string notificationId, string notificationKey, string title, string text, Color lollipopPushIconColor, DateTime date) {
#if UNITY_IOS
		{
			LocalNotification notification = new LocalNotification();
			notification.fireDate = date;
			notification.alertAction = title;
			notification.alertBody = text;
			notification.repeatCalendar = CalendarIdentifier.GregorianCalendar;
			notification.repeatInterval = CalendarUnit.Day;
			notification.hasAction = false;
			notification.soundName = LocalNotification.defaultSoundName;
			notification.userInfo["user_info_key"] = notificationId;

			NotificationServices.ScheduleLocalNotification(notification);
		}
#elif UNITY_ANDROID
		{
			string fireDate = string.Format("{0}/{1}/{2}/{3}/{4}", date.Year, date.Month, date.Day, date.Hour, date.Minute);

			int r = (int)(lollipopPushIconColor.r * 255);
			int g = (int)(lollipopPushIconColor.g * 255);
			int b = (int)(lollipopPushIconColor.b * 255);
			int a = 255;

			curActivity.Call("RegistLocalNotification", notificationId, notificationKey, title, text, fireDate, a, r, g, b);
		}
#endif
	}

	public void RemoveLocalNotification(string pushId) {
#if UNITY_IOS
		List<UnityEngine.iOS.LocalNotification> localNotifications = new List<UnityEngine.iOS.LocalNotification>(NotificationServices.localNotifications);
		for (int i = 0; i < localNotifications.Count; i++) {
			UnityEngine.iOS.LocalNotification localNotification = localNotifications [i];
			if (null != localNotification && null != localNotification.userInfo ) {
				string userInfoKey = (string)localNotification.userInfo ["user_info_key"];
				if (userInfoKey.Equals (pushId)) {
					NotificationServices.CancelLocalNotification (localNotification);
				}
			}
		}
#elif UNITY_ANDROID
		curActivity.Call("RemoveLocalNotification", pushId);
#endif
	}

	public void ClearLocalPush()
	{
#if UNITY_IOS
		NotificationServices.ClearLocalNotifications ();
		NotificationServices.CancelAllLocalNotifications ();
		NotificationServices.ClearRemoteNotifications ();
		Debug.Log ("Clear Local Notifications");
#elif UNITY_ANDROID
		curActivity.Call("CancelAll");
#endif
	}

	void OnApplicationFocus(bool isFocus) {
	}
}
