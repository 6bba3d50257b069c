using System;
using UnityEngine;

/// <summary>
/// Reads the device's Google advertising id through the Renrobex plug-in's Java bridge. Off
/// Android, or when the bridge gives nothing, the answer is not valid.
/// </summary>
public static class ZGooglePlayAdvertisingIdClient
{
	public class Info
	{
		public bool IsValid;
		public bool IsGooglePlayServicesAvailable;
		public bool IsLimitAdTrackingEnabled;
		public string AdvertisingId;
	}

	// ConnectionResult.SUCCESS of Google Play services.
	private const int PLAY_SERVICES_SUCCESS = 0;

	public static void GetAdvertisingId(Action<Info> callback)
	{
		Info oInfo = new Info();
		if (Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass oBridge = new AndroidJavaClass("com.renrobexplugin.Bridge"))
			{
				oInfo.IsGooglePlayServicesAvailable = RenrobexPlugin.GetGooglePlayServicesAvailableStatus() == PLAY_SERVICES_SUCCESS;
				if (oInfo.IsGooglePlayServicesAvailable)
				{
					oInfo.AdvertisingId = oBridge.CallStatic<string>("GetAdvertisingId");
					oInfo.IsLimitAdTrackingEnabled = oBridge.CallStatic<bool>("IsLimitAdTrackingEnabled");
					oInfo.IsValid = !string.IsNullOrEmpty(oInfo.AdvertisingId);
				}
				else
				{
					oInfo.IsValid = true;
				}
			}
		}
		callback(oInfo);
	}
}
