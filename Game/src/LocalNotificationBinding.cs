/*
 * Wraps two native iOS functions for scheduling and cancelling local notifications. Each public
 * method logs first and calls the native function only on the iPhone player, so on every other
 * platform it just logs.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class LocalNotificationBinding
{
	[DllImport("__Internal", EntryPoint="_scheduleLocalNotification")]
	private static extern void _scheduleLocalNotification( int secondsFromNow, string text, string action, int badgeCount, string sound, string launchImage );

	[DllImport("__Internal", EntryPoint="_cancelAllLocalNotifications")]
	private static extern void _cancelAllLocalNotifications();


	public static void scheduleLocalNotification( int secondsFromNow, string text, string action, int badgeCount, string sound, string launchImage )
	{
		// Logs the local wall-clock time the notification is due, which is the current time plus
		// secondsFromNow.
		Debug.Log("Notifications: " + DateTime.Now.AddSeconds(secondsFromNow));
		if( Application.platform == RuntimePlatform.IPhonePlayer ) 
			_scheduleLocalNotification( secondsFromNow, text, action, badgeCount, sound, launchImage );
	}
	
	public static void cancelAllLocalNotifications()
	{
		Debug.Log("Notifications Canceled");
		if( Application.platform == RuntimePlatform.IPhonePlayer ) 
			_cancelAllLocalNotifications();
	}
}
