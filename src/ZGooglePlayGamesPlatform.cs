using System;
using GooglePlayGamesBackend;

/// <summary>
/// Google Play Games as the game's social platform: the player's sign-in (the local user),
/// achievements and leaderboard scores.
/// </summary>
public class ZGooglePlayGamesPlatform
{
	private ZGooglePlayGamesLocalUser m_pLocalUser;

	public ZGooglePlayGamesPlatform()
	{
		m_pLocalUser = new ZGooglePlayGamesLocalUser(this);
	}

	public ZGooglePlayGamesLocalUser localUser
	{
		get { return m_pLocalUser; }
	}

	public void Authenticate(Action<bool> callback)
	{
		Authenticate(callback, false);
	}

	/// <summary>
	/// A silent sign-in shows no dialog: it succeeds only for a player already signed in before.
	/// </summary>
	public void Authenticate(Action<bool> callback, bool silent)
	{
		bool bSignedIn = PlayGamesServer.instance.signedIn || PlayGamesServer.instance.SignIn(silent);
		if (callback != null)
		{
			callback(bSignedIn);
		}
	}

	public bool IsAuthenticated()
	{
		return PlayGamesServer.instance.signedIn;
	}

	public void SignOut()
	{
		PlayGamesServer.instance.SignOut();
	}

	/// <summary>
	/// Progress in percent; 100 unlocks the achievement.
	/// </summary>
	public void ReportProgress(string sAchievementID, double fProgress, Action<bool> callback)
	{
		bool bOk = PlayGamesServer.instance.ReportAchievement(sAchievementID, fProgress);
		if (callback != null)
		{
			callback(bOk);
		}
	}

	public void ReportScore(long nScore, string sLeaderboardID, Action<bool> callback)
	{
		bool bOk = PlayGamesServer.instance.ReportScore(sLeaderboardID, nScore);
		if (callback != null)
		{
			callback(bOk);
		}
	}
}
