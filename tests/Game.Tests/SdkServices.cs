/*
 * Builds the SDK's service objects for each test in the order their dependencies need, and logs in
 * through them. SdkPreferences keeps its values in an in-memory dictionary, so runs given the same
 * instance see the same values, while a new instance starts empty. SdkServices connects one client
 * to a server rooted at a folder and hands that client to each service. It gives the anonymous
 * channel and the login monitor the preferences and counts the monitor's ServicesAvailable events.
 * LogIn then begins monitoring a flow and blocks until the services are up, or throws after ten
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Misocial.Anonymous;
using Wellezo.Dravalin.Misocial.Common;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Storage;
using Wellezo.Dravalin.Services.Track;
using WellezoBackend;

namespace GameTests
{
	// Preferences kept in memory, shared by the runs of one test.
	class SdkPreferences : PreferencesBase
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		/// <summary>
		/// A missing key yields defaultVal. A stored value is cast to the getter's own type, so
		/// reading a key through a getter of another type throws InvalidCastException.
		/// </summary>
		public override int GetInt(string key, int defaultVal = 0) { object v; return m_Values.TryGetValue(key, out v) ? (int)v : defaultVal; }
		public override long GetLong(string key, long defaultVal = 0) { object v; return m_Values.TryGetValue(key, out v) ? (long)v : defaultVal; }
		public override float GetFloat(string key, float defaultVal = 0) { object v; return m_Values.TryGetValue(key, out v) ? (float)v : defaultVal; }
		public override string GetString(string key, string defaultVal = "") { object v; return m_Values.TryGetValue(key, out v) ? (string)v : defaultVal; }
		public override void SetInt(string key, int val) { m_Values[key] = val; }
		public override void SetLong(string key, long val) { m_Values[key] = val; }
		public override void SetFloat(string key, float val) { m_Values[key] = val; }
		public override void SetString(string key, string val) { m_Values[key] = val; }
		public override bool HasKey(string key) { return m_Values.ContainsKey(key); }
		public override void DeleteKey(string key) { m_Values.Remove(key); }
		public override void DeleteAll() { m_Values.Clear(); }
		/// <summary>
		/// Values live only in the dictionary, so Save has nothing to write.
		/// </summary>
		public override void Save() { }
	}

	// The SDK's packages joined as the game's start joins them: the back-end stand-in behind the
	// service client, the services, the anonymous primary channel, the auth flow and the login
	// monitor.
	class SdkServices
	{
		public const string AppId = "5001234";
		public const string SkuVersion = "1.0.test";
		/// <summary>
		/// The upper bound for each wait on the monitor or a flow in these tests.
		/// </summary>
		public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

		public readonly BackendServer m_Server;
		public readonly BackendServiceClient m_Client;
		public readonly ServicesCommonPackage m_Common;
		public readonly PlayerIdService m_PlayerIds;
		public readonly IdentitiesService m_Identities;
		public readonly ZidsService m_Zids;
		public readonly TrackPackage m_Track;
		public readonly AnonymousChannel m_Anonymous;
		public readonly LoginMonitorBase m_Monitor;
		public readonly List<IChannel> m_Channels = new List<IChannel>();
		/// <summary>
		/// Counts ServicesAvailable events since construction; one login makes it 1.
		/// </summary>
		public int m_ServicesAvailable;

		// A fresh back-end folder for a test; runs that share it share the server's state.
		public static string NewFolder()
		{
			// A new GUID on each call gives a folder that no earlier run has used.
			return Path.Combine(Path.GetTempPath(), "sdk-tests-" + Guid.NewGuid().ToString("N"));
		}

		public SdkServices(string folder, PreferencesBase preferences)
		{
			m_Server = new BackendServer(folder);
			// This one client is passed to every service built below, so all their calls reach the
			// same server.
			m_Client = new BackendServiceClient(m_Server);
			m_Common = new ServicesCommonPackage(new ServicesSettings(AppId), m_Client);
			m_PlayerIds = new PlayerIdService(m_Client, m_Common.Settings);
			m_Identities = new IdentitiesService(m_Client, m_Common.Settings);
			m_Zids = new ZidsService(m_Client);
			m_Track = new TrackPackage(m_Common);
			// The anonymous channel comes first in m_Channels and is also the primary channel that
			// LogIn gives DefaultAuthFlow.
			m_Anonymous = new AnonymousChannel(new MisocialAnonymousSettings("anonymous-session"), new AuthService(m_Client, m_Common.Settings),
				m_PlayerIds, m_Identities, m_Track.Service, preferences);
			m_Channels.Add(m_Anonymous);

			// The login monitor comes from the common social package, built over the same
			// services, tracking and preferences.
			MisocialCommonPackage misocial = new MisocialCommonPackage(new MisocialCommonSettings(SkuVersion, 0.05f), m_Common, m_Track, preferences);
			m_Monitor = misocial.LoginMonitor;
			// The handler is subscribed in the constructor, so the first login is already counted.
			m_Monitor.ServicesAvailable += (sender, args) => m_ServicesAvailable++;
		}

		public StorageServiceBase Storage()
		{
			// Each call builds a new StoragePackage over the shared services.
			return new StoragePackage(m_Common).Service;
		}

		// Begins monitoring a default flow over the channels and waits for the services.
		public IAuthFlow LogIn()
		{
			// The flow takes the channel list as it stands, so a channel has to be added before
			// LogIn.
			DefaultAuthFlow flow = new DefaultAuthFlow(m_Anonymous, m_Channels, m_Client);
			m_Monitor.BeginMonitoring(flow);
			// Wait returns false after ten seconds without services, and the exception then stops
			// the test before it asserts on a session that was never made.
			if (!m_Monitor.WaitForServices().Wait(Wait))
			{
				throw new TimeoutException("The services did not become available.");
			}
			return flow;
		}
	}
}
