using System.Collections.Generic;

/// <summary>
/// Keeps one zUser per local ID, so every part of the game that asks for a user gets the same
/// object, and saves their local copies together.
/// </summary>
public class zUserManager
{
	static zUserManager ms_Instance;

	Dictionary<string, zUser> m_Users = new Dictionary<string, zUser>();
	zCurrentUser m_CurrentUser;

	public static zUserManager instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new zUserManager();
			}
			return ms_Instance;
		}
	}

	/// <summary>
	/// Forgets every loaded user, so the next request reads them from the saved data again (a new
	/// run, or a reload after the saved data changed under the game).
	/// </summary>
	public static void Reset()
	{
		ms_Instance = null;
		zFriendFlixFriendDataManager.Reset();
	}

	public zCurrentUser currentUser
	{
		get
		{
			if (m_CurrentUser == null)
			{
				m_CurrentUser = new zCurrentUser();
				m_Users[m_CurrentUser.localID] = m_CurrentUser;
			}
			return m_CurrentUser;
		}
	}

	public IEnumerable<zUser> users
	{
		get { return m_Users.Values; }
	}

	/// <summary>
	/// The user with this local ID, created (from its saved local copy, if any) on first request.
	/// </summary>
	public zUser getUser(string sLocalID)
	{
		if (string.IsNullOrEmpty(sLocalID))
		{
			return null;
		}
		if (sLocalID == zCurrentUser.LOCAL_ID)
		{
			return currentUser;
		}
		zUser oUser;
		if (!m_Users.TryGetValue(sLocalID, out oUser))
		{
			oUser = new zUser(sLocalID);
			m_Users[sLocalID] = oUser;
		}
		return oUser;
	}

	public void saveUsers()
	{
		foreach (zUser oUser in m_Users.Values)
		{
			oUser.save(UserDataStore.Local);
		}
	}
}
