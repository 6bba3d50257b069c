using UnityEngine;

/// <summary>
/// Reports the device the game runs on (model, system, screen, network) to analytics.
/// </summary>
public static class ZDeviceInfo
{
	public static void Send()
	{
		string sScreen = Screen.width + "x" + Screen.height;
		string sNetwork = Application.internetReachability.ToString();
		Analytics.TrackCount("device_info", 1, Application.platform.ToString(), SystemInfo.deviceModel, SystemInfo.operatingSystem, sScreen, sNetwork, null);
	}
}
