// Stands in for Google Play Games services: the player's sign-in and the achievements and
// leaderboard scores recorded for the player. State is kept in memory and in a file under
// Application.persistentDataPath. A sign-in succeeds unless the player declines it; a silent
// sign-in succeeds only for a player who signed in before and did not sign out. Nothing leaves the
// process.
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

namespace GooglePlayGamesBackend
{
	public class PlayGamesServer
	{
		static PlayGamesServer ms_Instance;

		readonly string m_Folder;
		readonly string m_StatePath;
		Hashtable m_State;

		public static PlayGamesServer instance
		{
			get
			{
				string sFolder = Path.Combine(Application.persistentDataPath, "PlayGames");
				if (ms_Instance == null || ms_Instance.m_Folder != sFolder)
				{
					ms_Instance = new PlayGamesServer(sFolder);
				}
				return ms_Instance;
			}
		}

		public PlayGamesServer(string sFolder)
		{
			m_Folder = sFolder;
			m_StatePath = Path.Combine(sFolder, "state.json");
			m_State = File.Exists(m_StatePath) ? ZMiniJSON.Decode(File.ReadAllText(m_StatePath, Encoding.UTF8), ZMiniJSON.EJSONNumberDecoding.eDecodeAsInt) as Hashtable : null;
			if (m_State == null)
			{
				m_State = new Hashtable();
				m_State["signedIn"] = false;
				m_State["everSignedIn"] = false;
				m_State["achievements"] = new Hashtable();
				m_State["scores"] = new Hashtable();
			}
		}

		// Whether the player declines the sign-in dialog (the player's choice, not the game's).
		public bool declinesSignIn { get; set; }

		public bool signedIn
		{
			get { return (bool)m_State["signedIn"]; }
		}

		public bool SignIn(bool bSilent)
		{
			bool bOk = bSilent ? (bool)m_State["everSignedIn"] : !declinesSignIn;
			if (bOk)
			{
				m_State["signedIn"] = true;
				m_State["everSignedIn"] = true;
				Save();
			}
			return bOk;
		}

		public void SignOut()
		{
			m_State["signedIn"] = false;
			m_State["everSignedIn"] = false;
			Save();
		}

		// Progress in percent (100 unlocks); progress only grows. False when not signed in.
		public bool ReportAchievement(string sId, double fProgress)
		{
			if (!signedIn || string.IsNullOrEmpty(sId))
			{
				return false;
			}
			Hashtable oAchievements = (Hashtable)m_State["achievements"];
			double fOld = oAchievements.ContainsKey(sId) ? Convert.ToDouble(oAchievements[sId]) : 0;
			oAchievements[sId] = Math.Min(100.0, Math.Max(fOld, fProgress));
			Save();
			return true;
		}

		public double GetAchievementProgress(string sId)
		{
			Hashtable oAchievements = (Hashtable)m_State["achievements"];
			return oAchievements.ContainsKey(sId) ? Convert.ToDouble(oAchievements[sId]) : 0;
		}

		// A leaderboard keeps the player's best score. False when not signed in.
		public bool ReportScore(string sBoard, long nScore)
		{
			if (!signedIn || string.IsNullOrEmpty(sBoard))
			{
				return false;
			}
			Hashtable oScores = (Hashtable)m_State["scores"];
			long nOld = oScores.ContainsKey(sBoard) ? Convert.ToInt64(oScores[sBoard]) : long.MinValue;
			oScores[sBoard] = Math.Max(nOld, nScore);
			Save();
			return true;
		}

		public long GetBestScore(string sBoard)
		{
			Hashtable oScores = (Hashtable)m_State["scores"];
			return oScores.ContainsKey(sBoard) ? Convert.ToInt64(oScores[sBoard]) : 0;
		}

		void Save()
		{
			Directory.CreateDirectory(m_Folder);
			File.WriteAllText(m_StatePath, ZMiniJSON.Encode(m_State), Encoding.UTF8);
		}
	}
}
