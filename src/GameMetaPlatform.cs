using System.Collections.Generic;

/// <summary>
/// The platform's game services (Google Play Games): signs the player in without asking once a
/// story moment calls for it, and unlocks achievements, holding them until sign-in succeeds.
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

	public bool m_bAutoAuthenticateRequested;

	ZGooglePlayGamesPlatform m_Platform = new ZGooglePlayGamesPlatform();
	List<Achievement> m_Pending = new List<Achievement>();
	HashSet<Achievement> m_Unlocked = new HashSet<Achievement>();

	public void AttemptAutoAuthenticate()
	{
		m_bAutoAuthenticateRequested = true;
		m_Platform.Authenticate(OnAuthenticated, true);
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
		List<Achievement> pending = new List<Achievement>(m_Pending);
		m_Pending.Clear();
		foreach (Achievement achievement in pending)
		{
			UnlockAchievement(achievement);
		}
	}
}
