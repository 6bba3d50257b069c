/*
 * Checks what a login writes to the backend server's recorder. One login writes a device session
 * "associate" event carrying the device's fields, an "install" event and a "visit" event. A second
 * login that shares the same preferences object tracks no second install.
 */
using System.Collections.Generic;
using Wellezo.Core.UnityUtil;
using WellezoBackend;
using Xunit;

namespace GameTests
{
	public class SdkTrackTests
	{
		/// <summary>
		/// Filters by both kind "track" and event name. Assert.Single on the result then fails on a
		/// missing event and on a duplicate alike.
		/// </summary>
		static List<BackendRecord> Tracked(SdkServices sdk, string trackEvent)
		{
			return sdk.m_Server.recorder.records.FindAll(record => record.m_Kind == "track" && record.m_Name == trackEvent);
		}

		// The login monitor writes the device session, install and visit events once the
		// services are up.
		[Fact]
		public void TheFirstLoginTracksTheDeviceSessionAsItsCallerWroteIt()
		{
			SdkServices sdk = new SdkServices(SdkServices.NewFolder(), new SdkPreferences());
			sdk.LogIn();
			sdk.m_Monitor.EndMonitoring();

			BackendRecord session = Assert.Single(Tracked(sdk, "associate"));
			Assert.Equal(SdkServices.AppId, session.m_AppId);
			Assert.Equal(sdk.m_Client.Session.Zid.ToString(), session.m_Zid);
			Assert.Equal("device_session", session.m_Fields["attribute"]);
			Assert.Equal(DeviceInfo.DeviceUniqueIdentifier, session.m_Fields["value1"]);
			Assert.Equal(SdkServices.SkuVersion, session.m_Fields["kingdom"]);
			Assert.Equal(DeviceInfo.OperatingSystem, session.m_Fields["phylum"]);
			Assert.Equal(DeviceInfo.DeviceModel, session.m_Fields["class"]);
			Assert.IsType<long>(session.m_Fields["clientDeviceTs"]);
			// The session carries a single value, so value2 must be absent rather than empty.
			Assert.False(session.m_Fields.ContainsKey("value2"));

			BackendRecord install = Assert.Single(Tracked(sdk, "install"));
			Assert.Equal("direct", install.m_Fields["channel"]);
			BackendRecord visit = Assert.Single(Tracked(sdk, "visit"));
			Assert.Equal(false, visit.m_Fields["isActive"]);
		}

		[Fact]
		public void TheInstallIsTrackedOncePerPreferenceStore()
		{
			string folder = SdkServices.NewFolder();
			SdkPreferences preferences = new SdkPreferences();
			// The first services object logs in and is dropped. The only things it shares with the
			// second are the folder and the preferences object.
			new SdkServices(folder, preferences).LogIn();
			SdkServices second = new SdkServices(folder, preferences);
			second.LogIn();
			second.m_Monitor.EndMonitoring();

			Assert.Empty(Tracked(second, "install"));
			Assert.Single(Tracked(second, "visit"));
		}
	}
}
