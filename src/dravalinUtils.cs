using UnityEngine;

/// <summary>
/// Helpers over the company SDK that zdkinit starts.
/// </summary>
public static partial class dravalinUtils
{
	/// <summary>
	/// True when the device has a network and the SDK's services are available (logged in to the
	/// back end).
	/// </summary>
	public static bool IsOnline
	{
		get
		{
			return Application.internetReachability != NetworkReachability.NotReachable
				&& zdkinit.instance != null && zdkinit.instance.servicesAvailable;
		}
	}

	/// <summary>
	/// The zid of a Facebook user: the player's own from the session, a friend's once zdkinit has
	/// mapped it (asked for now when bRequestIfMissing); null while unknown.
	/// </summary>
	public static string getZid(string sFacebookId, bool bRequestIfMissing)
	{
		if (zdkinit.instance == null || string.IsNullOrEmpty(sFacebookId))
		{
			return null;
		}
		DRAVALINSession oSession = zdkinit.GetSession();
		if (oSession != null && oSession.SnId == Wellezo.Core.Util.Snid.Facebook && oSession.SnUserId.ToString() == sFacebookId)
		{
			return oSession.Zid.ToString();
		}
		string sZid = zdkinit.instance.GetFacebookZid(sFacebookId);
		if (sZid == null && bRequestIfMissing)
		{
			zdkinit.instance.MapFacebookIds(new[] { sFacebookId });
		}
		return sZid;
	}
}
