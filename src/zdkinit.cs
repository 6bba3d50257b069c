using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FriendsServerBackend;
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Misocial.Anonymous;
using Wellezo.Dravalin.Misocial.Common;
using Wellezo.Dravalin.Misocial.Facebook;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;
using WellezoBackend;

/// <summary>
/// Starts the company SDK: the service client over the back end, the services, the anonymous
/// (device) primary channel and the Facebook channel, the auth flow and the login monitor, and
/// begins monitoring. Its session feeds DRAVALINSession; DRAVALINServiceChangeEvent is raised when
/// the services become available or the logged-in account changes, DRAVALINUserZidAvailableEvent
/// when a channel logs in, and ZDKFBiDZidPairsEvent when Facebook ids are mapped to zids. The SDK
/// calls back from worker threads; its news is handed to the game on the main thread, in Update.
/// </summary>
public class zdkinit : MonoBehaviour
{
	/// <summary>
	/// The SDK's preferences, kept in the player prefs.
	/// </summary>
	private class PlayerPrefsPreferences : PreferencesBase
	{
		private const string PREFIX = "zdk.";
		private readonly object m_Lock = new object();

		public override int GetInt(string key, int defaultVal = 0) { lock (m_Lock) { return PlayerPrefs.GetInt(PREFIX + key, defaultVal); } }
		public override long GetLong(string key, long defaultVal = 0) { long v; lock (m_Lock) { return long.TryParse(PlayerPrefs.GetString(PREFIX + key, null), out v) ? v : defaultVal; } }
		public override float GetFloat(string key, float defaultVal = 0) { lock (m_Lock) { return PlayerPrefs.GetFloat(PREFIX + key, defaultVal); } }
		public override string GetString(string key, string defaultVal = "") { lock (m_Lock) { return PlayerPrefs.GetString(PREFIX + key, defaultVal); } }
		public override void SetInt(string key, int val) { lock (m_Lock) { PlayerPrefs.SetInt(PREFIX + key, val); } }
		public override void SetLong(string key, long val) { lock (m_Lock) { PlayerPrefs.SetString(PREFIX + key, val.ToString()); } }
		public override void SetFloat(string key, float val) { lock (m_Lock) { PlayerPrefs.SetFloat(PREFIX + key, val); } }
		public override void SetString(string key, string val) { lock (m_Lock) { PlayerPrefs.SetString(PREFIX + key, val); } }
		public override bool HasKey(string key) { lock (m_Lock) { return PlayerPrefs.HasKey(PREFIX + key); } }
		public override void DeleteKey(string key) { lock (m_Lock) { PlayerPrefs.DeleteKey(PREFIX + key); } }
		public override void DeleteAll() { lock (m_Lock) { PlayerPrefs.DeleteAll(); } }
		public override void Save() { lock (m_Lock) { PlayerPrefs.Save(); } }
	}

	public string m_WellezoAppId = "5000001";
	public string m_GameSkuVersion = "1.0";
	public string m_FacebookAppId = "100000000000001";
	public List<string> m_FacebookPermissions = new List<string> { "public_profile", "user_friends", "email" };
	public float m_LoginMonitoringInterval = 3f;

	public static zdkinit instance { get; private set; }

	public DRAVALINSession Session { get; private set; }

	public bool servicesAvailable { get; private set; }

	public BackendServer backend { get; private set; }
	public IServiceClient serviceClient { get { return m_Client; } }
	public FacebookChannel facebookChannel { get { return m_Facebook; } }
	public IAuthFlow authFlow { get { return m_Flow; } }

	private BackendServiceClient m_Client;
	private ZidsService m_Zids;
	private AnonymousChannel m_Anonymous;
	private FacebookChannel m_Facebook;
	private DefaultAuthFlow m_Flow;
	private LoginMonitorBase m_Monitor;
	private string m_LastZid;

	private readonly object m_QueueLock = new object();
	private readonly List<Action> m_MainThreadQueue = new List<Action>();

	private Dictionary<string, string> m_FacebookZids = new Dictionary<string, string>();

	public static DRAVALINSession GetSession()
	{
		return instance != null ? instance.Session : null;
	}

	/// <summary>
	/// The player id of the logged-in account, "not set" before there is one.
	/// </summary>
	public static string GetPid()
	{
		DRAVALINSession oSession = GetSession();
		return oSession != null && oSession.HasPlayerId ? oSession.PlayerId.ToString() : "not set";
	}

	/// <summary>
	/// The zid the back end gave a Facebook user, null until MapFacebookIds has mapped it.
	/// </summary>
	public string GetFacebookZid(string sFacebookId)
	{
		string sZid;
		return sFacebookId != null && m_FacebookZids.TryGetValue(sFacebookId, out sZid) ? sZid : null;
	}

	void Awake()
	{
		instance = this;

		backend = new BackendServer();
		m_Client = new BackendServiceClient(backend);
		FriendsServer.Install(new FriendsServer(backend, System.IO.Path.Combine(Application.persistentDataPath, "WellezoBackend")));
		RenrobexBackend.RenrobexNotifications.Install();

		PlayerPrefsPreferences oPreferences = new PlayerPrefsPreferences();
		ServicesCommonPackage oCommon = new ServicesCommonPackage(new ServicesSettings(m_WellezoAppId), m_Client);
		PlayerIdService oPlayerIds = new PlayerIdService(m_Client, oCommon.Settings);
		IdentitiesService oIdentities = new IdentitiesService(m_Client, oCommon.Settings);
		m_Zids = new ZidsService(m_Client);
		TrackPackage oTrack = new TrackPackage(oCommon);

		m_Anonymous = new AnonymousChannel(new MisocialAnonymousSettings("anonymous-session"), new AuthService(m_Client, oCommon.Settings),
			oPlayerIds, oIdentities, oTrack.Service, oPreferences);
		m_Facebook = new FacebookChannel(new MisocialFacebookSettings(m_FacebookAppId, m_FacebookPermissions), new ZFacebookWrapper(),
			oPlayerIds, oIdentities, m_Zids, oTrack.Service, null, oPreferences);

		MisocialCommonPackage oMisocial = new MisocialCommonPackage(new MisocialCommonSettings(m_GameSkuVersion, m_LoginMonitoringInterval), oCommon, oTrack, oPreferences);
		m_Monitor = oMisocial.LoginMonitor;
		m_Monitor.ServicesAvailable += (sender, args) => Post(OnServicesAvailable);

		m_Flow = new DefaultAuthFlow(m_Anonymous, new List<IChannel> { m_Anonymous, m_Facebook }, m_Client);
		m_Flow.ChannelLoggedIn += (sender, args) =>
		{
			IChannel oChannel = args.Channel;
			Post(() => OnChannelLoggedIn(oChannel));
		};
		m_Flow.PidChanged += (sender, args) => Post(OnSessionChanged);

		// The Facebook SDK is set up at start, so a login kept from an earlier run is known at once.
		ZFacebook.Init(m_FacebookAppId, null);
		ZFacebook.LoginChanged += OnFacebookLoginChanged;

		m_Monitor.BeginMonitoring(m_Flow);
	}

	void OnDestroy()
	{
		ZFacebook.LoginChanged -= OnFacebookLoginChanged;
		if (m_Monitor != null)
		{
			m_Monitor.EndMonitoring();
		}
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		List<Action> oActions;
		lock (m_QueueLock)
		{
			if (m_MainThreadQueue.Count == 0)
			{
				return;
			}
			oActions = new List<Action>(m_MainThreadQueue);
			m_MainThreadQueue.Clear();
		}
		foreach (Action oAction in oActions)
		{
			oAction();
		}
	}

	/// <summary>
	/// Logs the Facebook channel in (opening Facebook's login when needed) and links it to the
	/// device account; the news comes through the DRAVALIN events.
	/// </summary>
	public Task ConnectFacebook()
	{
		// The monitor's check logs the connected channel in; it runs now rather than at the
		// monitor's next pass.
		return m_Flow.Connect(m_Facebook).ContinueWith(oTask => m_Monitor.Check()).Unwrap();
	}

	public Task DisconnectFacebook()
	{
		return m_Flow.Disconnect(m_Facebook);
	}

	/// <summary>
	/// Asks the back end for the zids of Facebook users (the player's friends); the pairs come in
	/// ZDKFBiDZidPairsEvent.
	/// </summary>
	public void MapFacebookIds(IEnumerable<string> oFacebookIds)
	{
		List<Snuid> oSnuids = new List<Snuid>();
		foreach (string sId in oFacebookIds)
		{
			if (!string.IsNullOrEmpty(sId))
			{
				oSnuids.Add(new Snuid(sId));
			}
		}
		if (oSnuids.Count == 0)
		{
			return;
		}
		m_Zids.MapSnuidsToZids(Snid.Facebook, oSnuids.ToArray()).ContinueWith(oTask =>
		{
			MapZidsResult oResult = oTask.IsCompletedSuccessfully ? oTask.Result : null;
			if (oResult == null || !oResult.IsSuccessful)
			{
				Post(() => Debug.LogWarning("zdkinit: Facebook ids could not be mapped to zids"));
				return;
			}
			Dictionary<string, string> oPairs = new Dictionary<string, string>();
			foreach (KeyValuePair<Snuid, Zid> oPair in oResult.ZidMappings)
			{
				oPairs[oPair.Key.ToString()] = oPair.Value.ToString();
			}
			Post(() =>
			{
				foreach (KeyValuePair<string, string> oPair in oPairs)
				{
					m_FacebookZids[oPair.Key] = oPair.Value;
				}
				ZEventSystem.Raise(new ZDKFBiDZidPairsEvent(oPairs));
			});
		});
	}

	private void Post(Action oAction)
	{
		lock (m_QueueLock)
		{
			m_MainThreadQueue.Add(oAction);
		}
	}

	private void OnFacebookLoginChanged(bool bLoggedIn)
	{
		if (!bLoggedIn && m_Facebook.IsConnected)
		{
			DisconnectFacebook();
		}
	}

	private void OnServicesAvailable()
	{
		servicesAvailable = true;
		// The session may have come before the services did: it is announced now.
		m_SessionSource = null;
		OnSessionChanged();
		Debug.Log("zdkinit: services available, pid " + GetPid());
	}

	private void OnChannelLoggedIn(IChannel oChannel)
	{
		if (oChannel.Session != null)
		{
			if (oChannel.Snid == Snid.Facebook)
			{
				m_FacebookZids[oChannel.Session.Snuid.ToString()] = oChannel.Session.Zid.ToString();
				// The player is the channel's Facebook user from now on.
				Dictionary<string, object> oMe = ZFacebook.GetMe();
				zCurrentUser oUser = zCurrentUser.instance;
				oUser.setString(zUser.data.FacebookId, oChannel.Session.Snuid.ToString(), UserDataStore.LocalAndServer);
				if (oMe != null && oMe.ContainsKey("first_name"))
				{
					oUser.setString(zUser.data.FirstName, oMe["first_name"] as string, UserDataStore.LocalAndServer);
				}
				oUser.save(UserDataStore.LocalAndServer);
				CParseWrapper.LogInWithFacebook(Facebook.Unity.AccessToken.CurrentAccessToken);
				StartCoroutine(zFriendFlixFriendDataManager.instance.crSyncFriends());
			}
			ZEventSystem.Raise(new DRAVALINUserZidAvailableEvent(oChannel.Session.Zid, oChannel.Snid == Snid.Facebook));
		}
		OnSessionChanged();
	}

	/// <summary>
	/// Raises DRAVALINServiceChangeEvent when the client's session is new or holds another account.
	/// </summary>
	private void OnSessionChanged()
	{
		ServiceSession oSession = m_Client.Session;
		if (oSession == null)
		{
			return;
		}
		string sZid = oSession.Zid.ToString();
		if (Session == null || sZid != m_LastZid || !object.ReferenceEquals(oSession, m_SessionSource))
		{
			m_SessionSource = oSession;
			m_LastZid = sZid;
			Session = new DRAVALINSession(oSession);
			if (servicesAvailable)
			{
				ZEventSystem.Raise(new DRAVALINServiceChangeEvent(Session));
			}
		}
	}

	private ServiceSession m_SessionSource;
}
