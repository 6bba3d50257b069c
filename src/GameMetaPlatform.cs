using System.Collections.Generic;

/// <summary>
/// The platform's game services (Google Play Games): signs the player in once a story moment
/// calls for it (without asking once the player has signed in before), and unlocks achievements,
/// holding them until sign-in succeeds.
/// </summary>
public class GameMetaPlatform
{
	public enum Achievement
	{
		RivalPhoto
	}

	static GameMetaPlatform s_Instance;

	public static GameMetaPlatform instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new GameMetaPlatform();
			}
			return s_Instance;
		}
	}

	const string SIGNED_IN_KEY = "GameMetaPlatformSignedIn";

	public bool m_bAutoAuthenticateRequested;

	ZGooglePlayGamesPlatform m_Platform = new ZGooglePlayGamesPlatform();
	List<Achievement> m_Pending = new List<Achievement>();
	HashSet<Achievement> m_Unlocked = new HashSet<Achievement>();

	/// <summary>
	/// Silent for a player who signed in before; one who never has gets the normal sign-in, as a
	/// silent one can't succeed for them.
	/// </summary>
	public void AttemptAutoAuthenticate()
	{
		m_bAutoAuthenticateRequested = true;
		m_Platform.Authenticate(OnAuthenticated, LocalSaveData.getBool(SIGNED_IN_KEY, false));
	}

	public void UnlockAchievement(Achievement achievement)
	{
		if (m_Unlocked.Contains(achievement))
		{
			return;
		}
		if (!m_Platform.IsAuthenticated())
		{
			if (!m_Pending.Contains(achievement))
			{
				m_Pending.Add(achievement);
			}
			return;
		}
		m_Platform.ReportProgress(GetAchievementID(achievement), 100.0, bSuccess =>
		{
			if (bSuccess)
			{
				m_Unlocked.Add(achievement);
			}
		});
	}

	static string GetAchievementID(Achievement achievement)
	{
		return Config.getValue("Achievement_" + achievement, achievement.ToString());
	}

	void OnAuthenticated(bool bSuccess)
	{
		if (!bSuccess)
		{
			return;
		}
		LocalSaveData.setBool(SIGNED_IN_KEY, true);
		List<Achievement> pending = new List<Achievement>(m_Pending);
		m_Pending.Clear();
		foreach (Achievement achievement in pending)
		{
			UnlockAchievement(achievement);
		}
	}
}
