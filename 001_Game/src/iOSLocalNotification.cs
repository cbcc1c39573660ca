/*
 * Schedules local notifications two ways: one overload forwards its arguments to Interface's
 * RegNotifier with "message" first, the other builds a Unity LocalNotification for a future date,
 * optionally repeating daily, and hands it to NotificationServices.
 */
using UnityEngine;
using Game.Platform;

public class iOSLocalNotification {
	public static void NotificationMessage(string message, int s, int nID) {
		Interface.Instance.RegNotifier("message", message, s, nID);
	}
	
	public static void NotificationMessage(string message, System.DateTime newDate, bool isRepeatDay)
	{
		// Dates at or before now are dropped without scheduling anything.
		if (newDate > System.DateTime.Now)
		{
			LocalNotification localNotification = new UnityEngine.LocalNotification();
			localNotification.fireDate = newDate;
			localNotification.alertBody = message;
			localNotification.applicationIconBadgeNumber = 1;
			localNotification.hasAction = true;
			
			if (isRepeatDay)
			{
				//循环通知
				localNotification.repeatCalendar = UnityEngine.CalendarIdentifier.ChineseCalendar;
				localNotification.repeatInterval = UnityEngine.CalendarUnit.Day;
			}
			
			NotificationServices.ScheduleLocalNotification(localNotification);
		}
	}
}
