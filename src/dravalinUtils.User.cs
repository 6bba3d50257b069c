/// <summary>
/// dravalinUtils for the game's users.
/// </summary>
public static partial class dravalinUtils
{
	/// <summary>
	/// A user's zid: the session's own for the current player, else the one mapped from the user's
	/// Facebook id.
	/// </summary>
	public static string getZid(zUser oUser, bool bRequestIfMissing)
	{
		if (oUser == null)
		{
			return null;
		}
		if (oUser == zCurrentUser.instance)
		{
			DRAVALINSession oSession = zdkinit.GetSession();
			if (oSession != null)
			{
				return oSession.Zid.ToString();
			}
		}
		return getZid(oUser.getString(zUser.data.FacebookId, string.Empty, UserDataStore.LocalAndServer), bRequestIfMissing);
	}
}
