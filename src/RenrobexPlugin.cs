/*
 * Static wrappers that forward calls to Java classes through Unity's AndroidJavaClass and hand
 * results back to C# with little processing. Most calls share one bridge handle, while the
 * notification calls and GetAndroidVersion open a class handle per call inside a using block.
 * Keep-alive text is stored by SetKeepAliveNotificationData and only sent when
 * StartKeepAliveService runs, so that order matters. Notification titles, subtitles and ticker
 * text are turned into numeric character entities before reaching Java.
 */
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// A static library to wrap the JNI marshalling code to talk to the Renrobex plugin
/// </summary>
public class RenrobexPlugin
{
	#region JavaInterfaceFunctions
	/// <summary>
	/// Created by the static initializer the first time the class is touched, then shared by every
	/// bridge call below.
	/// </summary>
	private static AndroidJavaClass ms_pBridgeJavaClass = new AndroidJavaClass("com.renrobexplugin.Bridge");

	#region KeepAliveServiceCalls and VARS
	/// <summary>
	/// These four fields start empty and hold whatever SetKeepAliveNotificationData last stored, so
	/// starting the service before setting them sends four empty strings.
	/// </summary>
	private static string ms_KeepAliveNotificationTitle = string.Empty;
	private static string ms_KeepAliveNotificationText = string.Empty;
	private static string ms_KeepAliveNotificationSmallIcon = string.Empty;
	private static string ms_KeepAliveNotificationLargeIcon = string.Empty;
	
	public static void SetKeepAliveNotificationData(string title, string text, string smallIcon, string largeIcon)
	{
		ms_KeepAliveNotificationTitle = title;
		ms_KeepAliveNotificationText = text;
		ms_KeepAliveNotificationSmallIcon = smallIcon;
		ms_KeepAliveNotificationLargeIcon = largeIcon;		
	}

	public static void StartKeepAliveService()
	{
		ms_pBridgeJavaClass.CallStatic("StartKeepAliveService",ms_KeepAliveNotificationTitle,ms_KeepAliveNotificationText,ms_KeepAliveNotificationSmallIcon,ms_KeepAliveNotificationLargeIcon);
	}
	
	public static void StopKeepAliveService()
	{
		ms_pBridgeJavaClass.CallStatic("StopKeepAliveService");
	}
	#endregion KeepAliveServiceCalls and VARS

	#endregion JavaInterfaceFunctions
	
	public static void RunDummyMediaScannerIntent(string sPhotoPath)
	{
		string GALLERY_PATH = ms_pBridgeJavaClass.CallStatic<string>("RunDummyMediaScannerIntent", sPhotoPath);
	}

	public static string GetBundleVersion()
	{
		string sVersionName = ms_pBridgeJavaClass.CallStatic<string>("GetBundleVersion");
		return sVersionName;
	}

	public static string GetAndroidID()
	{
		string hexAndroidId = ms_pBridgeJavaClass.CallStatic<string>( "GetAndroidID" );
		return hexAndroidId;
	}

	public static string GetAndroidAppMetaData( string sKey )
	{
		string sMetaData = ms_pBridgeJavaClass.CallStatic<string>( "GetAppMetaDataString", sKey );
		return sMetaData;
	}

	public static string GetLocale()
	{
		return ms_pBridgeJavaClass.CallStatic<string>("GetLocale");
	}
	
	public static string GetCurrencyCode()
	{
		// Returned unchanged if any Java call below throws, since the catch swallows every
		// exception.
		string sCurrency = "USD";
		try
		{
			AndroidJavaClass currencyClass = new AndroidJavaClass("java.util.Currency");
			AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject currentLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			
			AndroidJavaObject currency = currencyClass.CallStatic<AndroidJavaObject>("getInstance", currentLocale);
			sCurrency = currency.Call<string>("getCurrencyCode");
		}
		catch (System.Exception)
		{
			//no log in here, will cause spam.
		}
		
		return sCurrency;
	}
	
	#region DebugDeviceLog
	private enum LogPriority
	{
		/// <summary>
		/// Numbers mirror Android's log priorities: explicit 2 here, each later member one higher,
		/// up to 8.
		/// </summary>
		ANDROID_LOG_VERBOSE = 2,		/* VERBOSE = 2*/
		ANDROID_LOG_DEBUG,				/* DEBUG = 3 */
		ANDROID_LOG_INFO,				/* INFO = 4 */
		ANDROID_LOG_WARN,				/* WARN = 5 */
		ANDROID_LOG_ERROR,				/* ERROR = 6 */
		ANDROID_LOG_FATAL,				/* FATAL = 7 */
		ANDROID_LOG_SILENT				/* SILENT = 8 */

	}
	#region renrobexTesting
	[System.Runtime.InteropServices.DllImport("renrobex")]
	static extern void RenrobexLog(int nPriority, string sTag, string sMsg);
	#endregion renrobexTesting

	/// <summary>
	/// With Conditional("DEBUG"), calls to this method, argument evaluation included, are dropped
	/// from callers unless DEBUG is defined where they are compiled.
	/// </summary>
	[Conditional("DEBUG")]
	static private void Log(LogPriority ePriority, string pMessage, string pChannel, UnityEngine.Object pObject)
	{

	}
	[Conditional("DEBUG")]
	static public void Log(string pMessage, string pChannel = null, Object pObject = null)
	{

	}
	[Conditional("DEBUG")]
	static public void WLog(string pMessage, string pChannel = null, Object pObject = null)
	{

	}
	[Conditional("DEBUG")]
	static public void ELog(string pMessage, string pChannel = null, Object pObject = null)
	{

	}
	
	[Conditional("DEBUG")]
	static public void Trace(string sChannel="Renrobex")
	{
	}
	/// <summary>
	/// Returns Unity's current stack trace without its first nSkipLevel lines; a value of zero or
	/// less still skips one line because the loop body runs once.
	/// </summary>
	static private string StackTrace(int nSkipLevel=2)
	{
		string sTrace = StackTraceUtility.ExtractStackTrace();
		int nWordPos = 0, nCur = 0;
		do
		{
			// Each pass moves nWordPos just past the next newline; for "a\nb\nc" with the default
			// 2, the passes give 2 then 4, leaving "c".
			nWordPos = sTrace.IndexOf('\n', nCur = nWordPos) + 1;
		}
		while(--nSkipLevel > 0 && nWordPos > 0);
		
		// Zero means a newline search failed, and then the whole trace is kept, even if earlier
		// lines were found.
		if(nWordPos != 0)
		{
			sTrace = sTrace.Substring(nWordPos);
		}
		return sTrace;
	}
	
	[Conditional("DEBUG")]
	static public void FullTrace(string sChannel="Renrobex")
	{
		Log(LogPriority.ANDROID_LOG_DEBUG, "\n" + StackTrace(), sChannel, null);
	}
	#endregion DebugDeviceLog

	/// <summary>
	/// Get path to cache dir.  external cache might not exist on backgrounded Nexus 7's, return internal cache
	/// http://stackoverflow.com/a/11826104
	/// </summary>
	/// <returns>the path to the cache dir, should only be the internal cache dir and not the external cache dir</returns>
	public static string GetExternalCacheDir()
	{
		string sExternalCacheDir = null;
		sExternalCacheDir = ms_pBridgeJavaClass.CallStatic<string>("GetExternalCacheDir");

		if (string.IsNullOrEmpty(sExternalCacheDir))
		{
			sExternalCacheDir = Application.temporaryCachePath;
		}

		return sExternalCacheDir;
	}

	public static int GetGooglePlayServicesAvailableStatus()
	{
		int nStatus = ms_pBridgeJavaClass.CallStatic<int>("GetGooglePlayServicesAvailableStatus");
		return nStatus;
	}	
	public static string ConvertToEntities(string input)
	{
		System.Collections.Generic.List<char> list = new System.Collections.Generic.List<char>();
		string result = input;
		
		for (int i = 0; i < result.Length; i++)
		{
			// Compares the UTF-16 code unit with decimal 10000: '✓' (10003) becomes "&#10003;",
			// while each surrogate half of an emoji, such as 55357, is encoded on its own. A null
			// input throws at result.Length.
			if(result[i] > 10000)
			{
				list.Add(result[i]);
			}
		}
		
		for(int i = 0; i < list.Count; i++)
		{
			// Replace swaps every occurrence at once, so a repeated character listed again finds
			// nothing later, and the inserted entities are ASCII and never match.
			result = result.Replace(list[i].ToString(), "&#" + (int)list[i] + ";");
		}
		
		return result;
	}
	
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, 
		string extraData, string smallIcon, string largeIcon, int requestCode = -1)
	{
		// Wraps each per-notification value in a one-element array; the icons and request code are
		// shared by the whole stack.
		return (scheduleStackedNotifications(new long[]{secondsFromNow}, new string[]{title}, new string[]{subtitle}, 
            new string[]{tickerText}, new string[]{extraData}, smallIcon, largeIcon, requestCode));
	}
	
	public static int scheduleStackedNotifications(long[] secondsFromNow, string[] title, string[] subtitle, string[] tickerText, 
			string[] extraData, string smallIcon, string largeIcon, int requestCode)
	{
		// Arrays are rewritten in place, so a caller's title, subtitle and ticker arrays come back
		// entity-encoded; extraData is passed as given.
		for(int i = 0; i < title.Length; i++)
		{
			title[i] = ConvertToEntities(title[i]);
		}
		
		for(int i = 0; i < subtitle.Length; i++)
		{
			subtitle[i] = ConvertToEntities(subtitle[i]);
		}
		
		for(int i = 0; i < tickerText.Length; i++)
		{
			tickerText[i] = ConvertToEntities(tickerText[i]);
		}

        // -1 is the only sentinel; Unity's integer Random.Range excludes its maximum, so the
        // chosen code lies in 0 to Int32.MaxValue - 1.
        if (requestCode == -1)
        {
            //generate a random unique ID to pair the notification and pending intent
            requestCode = Random.Range(0, System.Int32.MaxValue);
        }

        int resultCode = -1;
        // Each call opens its own Notifications class handle, released by the using block when the
        // call returns.
        using (AndroidJavaClass notifications = new AndroidJavaClass("com.renrobexplugin.Notifications"))
        {
            resultCode = notifications.CallStatic<int>("scheduleNotifications", secondsFromNow, title, subtitle,
                tickerText, extraData, smallIcon, largeIcon, requestCode);
        }
        return resultCode;
	}

    public static void cancelNotification(int requestCode)
    {
        using (AndroidJavaClass notifications = new AndroidJavaClass("com.renrobexplugin.Notifications"))
        {
            notifications.CallStatic("cancelNotification", requestCode);
        }
    }
	
	public static string getAndClearNotificationData()
	{
		string notificationData = null;
		
		using (AndroidJavaClass notifications = new AndroidJavaClass("com.renrobexplugin.Notifications"))
		{
			notificationData = notifications.CallStatic<string>("getAndClearNotificationData");
		}
		
		return notificationData;
	}

	public enum EAudioState
	{
		Invalid = -1,
		Unplugged,
		Plugged
	}

	public static EAudioState GetCurrentAudioState()
	{
		var result = ms_pBridgeJavaClass.CallStatic<int>("GetCurrentAudioState");
		// Cast without checking: -1, 0 and 1 map to Invalid, Unplugged and Plugged, and any other
		// integer becomes an unnamed EAudioState value.
		return (EAudioState) result;
	}

	public static void StartAudioListener()
	{
		ms_pBridgeJavaClass.CallStatic("StartAudioListener");
	}

	public static void StopAudioListener()
	{
		ms_pBridgeJavaClass.CallStatic("StopAudioListener");
	}

	public static int GetAndroidVersion()
	{
		using(var version = new AndroidJavaClass("android.os.Build$VERSION"))
		{
			return version.GetStatic<int>("SDK_INT");
		}
	}
}
