/*
 * Checks the device login through the anonymous channel. It brings the services up with a token
 * and a player id that the server also holds, and a second run over the same folder and
 * preferences gets the same account back. Without the preferences, the run gets a new account, and
 * monitoring can be ended and begun again. m_ServicesAvailable counts how often the services came
 * up, so it tells a first login from a restart.
 */
using System.IO;
using Wellezo.Dravalin.Misocial.Common;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;
using Xunit;

namespace GameTests
{
	public class SdkLoginTests
	{
		[Fact]
		public void LoginReachesServicesAvailableWithAPlayerId()
		{
			SdkServices sdk = new SdkServices(SdkServices.NewFolder(), new SdkPreferences());
			sdk.LogIn();
			sdk.m_Monitor.EndMonitoring();

			ServiceSession session = sdk.m_Client.Session;
			// One ServicesAvailable event for the one login.
			Assert.Equal(1, sdk.m_ServicesAvailable);
			Assert.True(session.HasToken);
			Assert.True(session.HasPlayerId);

			// The server holds the player id the flow gave the new device account.
			GetPidsForPrimaryZidsResult pids = sdk.m_PlayerIds.GetPidsForPrimaryZids(session.Zid).Result;
			Assert.True(pids.IsSuccessful);
			Assert.Equal(session.PlayerId, pids.ZidMappings[session.Zid].PlayerId);
		}

		[Fact]
		public void ALaterRunLogsTheSameDeviceAccountBackIn()
		{
			string folder = SdkServices.NewFolder();
			SdkPreferences preferences = new SdkPreferences();
			SdkServices first = new SdkServices(folder, preferences);
			first.LogIn();
			first.m_Monitor.EndMonitoring();

			// The second run shares the server folder and the preferences the anonymous channel
			// keeps, so it logs back in with the same zid and player id but a fresh token.
			SdkServices second = new SdkServices(folder, preferences);
			second.LogIn();
			second.m_Monitor.EndMonitoring();

			Assert.Equal(first.m_Client.Session.Zid, second.m_Client.Session.Zid);
			Assert.Equal(first.m_Client.Session.PlayerId, second.m_Client.Session.PlayerId);
			Assert.NotEqual(first.m_Client.Session.Token, second.m_Client.Session.Token);
		}

		[Fact]
		public void ADeviceWithoutItsAccountGetsANewOne()
		{
			string folder = SdkServices.NewFolder();
			SdkServices first = new SdkServices(folder, new SdkPreferences());
			first.LogIn();
			first.m_Monitor.EndMonitoring();

			// Fresh preferences over the same server folder give a different zid and player id.
			SdkServices other = new SdkServices(folder, new SdkPreferences());
			other.LogIn();
			other.m_Monitor.EndMonitoring();

			Assert.NotEqual(first.m_Client.Session.Zid, other.m_Client.Session.Zid);
			Assert.NotEqual(first.m_Client.Session.PlayerId, other.m_Client.Session.PlayerId);
		}

		// Monitoring ended and begun again over the flow, still logged in, brings the services back.
		[Fact]
		public void MonitoringBegunAgainMakesTheServicesAvailableAgain()
		{
			SdkServices sdk = new SdkServices(SdkServices.NewFolder(), new SdkPreferences());
			IAuthFlow flow = sdk.LogIn();
			sdk.m_Monitor.EndMonitoring();

			// Monitoring begun again over the same flow raises ServicesAvailable a second time,
			// which brings the count to 2.
			sdk.m_Monitor.BeginMonitoring(flow);
			bool available = sdk.m_Monitor.WaitForServices().Wait(SdkServices.Wait);
			sdk.m_Monitor.EndMonitoring();

			Assert.True(available);
			Assert.Equal(2, sdk.m_ServicesAvailable);
		}
	}
}
