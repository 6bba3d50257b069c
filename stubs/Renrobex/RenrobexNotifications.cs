// Stands in for the Java side of the Renrobex plug-in's local notifications (the Android class
// com.renrobexplugin.Notifications that RenrobexPlugin calls through AndroidJavaClass): it keeps
// the notifications scheduled, by request code, until they are cancelled, and records every
// cancel. No notification is shown and none launches the game, so getAndClearNotificationData
// answers the default. State lives in memory for the process.
using System.Collections.Generic;
using UnityEngine;

namespace RenrobexBackend
{
	public class RenrobexNotifications
	{
		public const string JavaClass = "com.renrobexplugin.Notifications";

		public static RenrobexNotifications instance { get; private set; }

		// Request code -> the extra data (the notification ids) of each one scheduled and not cancelled.
		public readonly Dictionary<int, string[]> scheduled = new Dictionary<int, string[]>();
		public readonly List<int> cancelled = new List<int>();

		// Answers the Java class's static calls from now on, with nothing scheduled.
		public static void Install()
		{
			instance = new RenrobexNotifications();
			AndroidJavaObject.staticHandlers[JavaClass] = instance.Handle;
		}

		object Handle(string sMethod, object[] oArgs)
		{
			switch (sMethod)
			{
				case "scheduleNotifications":
					// (secondsFromNow[], title[], subtitle[], tickerText[], extraData[], smallIcon, largeIcon, requestCode)
					int nRequestCode = (int)oArgs[7];
					scheduled[nRequestCode] = (string[])oArgs[4];
					return nRequestCode;
				case "cancelNotification":
					cancelled.Add((int)oArgs[0]);
					scheduled.Remove((int)oArgs[0]);
					return null;
			}
			return null;
		}
	}
}
