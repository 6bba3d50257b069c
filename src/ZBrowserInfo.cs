using UnityEngine;

/// <summary>
/// Reports the browser a web build runs in to analytics; other builds run in no browser and send
/// nothing.
/// </summary>
public static class ZBrowserInfo
{
	public static bool IsWebPlayer
	{
		get { return Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer; }
	}

	public static void Send()
	{
		if (!IsWebPlayer)
		{
			return;
		}
		Analytics.TrackCount("browser_info", 1, Application.platform.ToString(), SystemInfo.operatingSystem, null, null, null, null);
	}
}
