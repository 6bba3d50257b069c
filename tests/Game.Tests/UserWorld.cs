using System;
using System.Collections;
using System.IO;
using ParseBackend;
using UnityEngine;

namespace GameTests
{
	// A fresh engine, saved-data folder and user for a test of the player's data; Connect brings up
	// the Parse stand-in and the back-end link, logged in.
	class UserWorld
	{
		public const string ParseUrl = "http://parse.stand-in/1/";

		public GameObject m_Systems;

		public UserWorld()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "user-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPath);
			zUserManager.Reset();
		}

		public ParseServer Connect()
		{
			ParseServer server = ParseServer.Install(ParseUrl);
			ZParse.NewBaseUrl = ParseUrl;
			m_Systems = new GameObject("UserSystems");
			m_Systems.AddComponent<zFriendFlixUser>();
			m_Systems.AddComponent<CParseWrapper>();
			RunUntil(() => CParseWrapper.IsLoggedIn && !Sync.isSyncing && !IsBusy());
			return server;
		}

		// Runs the coroutine on the back-end link to its end.
		public void Run(IEnumerator routine)
		{
			bool done = false;
			CParseWrapper.instance.StartCoroutine(Wrap(routine, () => done = true));
			RunUntil(() => done);
		}

		static IEnumerator Wrap(IEnumerator routine, Action onDone)
		{
			yield return routine;
			onDone();
		}

		// Frames until every queued save has gone out.
		public void Settle()
		{
			RunUntil(() => !IsBusy());
		}

		bool IsBusy()
		{
			CParseWrapper wrapper = CParseWrapper.instance;
			EngineLoop.Step();
			return wrapper == null || CParseWrapper.User.HasChanges || wrapper.hasPendingWork;
		}

		// The host starts the game of a player who played its intro on an earlier run: it opens on the map.
		public static void StartPastTheIntro(string sFolder)
		{
			Player.Host.Start(sFolder);
			LocalSaveData.setBool("GameIntroPlayed", true);
		}

		public static void RunUntil(Func<bool> condition)
		{
			for (int i = 0; i < 600; ++i)
			{
				if (condition())
				{
					return;
				}
				EngineLoop.Step();
			}
			throw new TimeoutException("the condition did not come true in 600 frames");
		}
	}
}
