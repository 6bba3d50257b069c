using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using RenrobexBackend;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	[Collection("Engine")]
	public class SocialNotificationTests : IDisposable
	{
		public void Dispose()
		{
			EngineLoop.Reset();
		}

		static int Coins()
		{
			int nCoins = 0;
			CParseWrapper.User.TryGetInt("Coins", out nCoins);
			return nCoins;
		}

		// A first start of the game on a data folder of its own.
		static void StartOnANewFolder()
		{
			string sFolder = Path.Combine(Path.GetTempPath(), "social-notification-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sFolder);
			zUserManager.Reset();
			Player.Host.Start(sFolder);
			EngineLoop.Step(5);
		}

		static int RequestCode(RenrobexNotifications oDevice, string sId)
		{
			foreach (KeyValuePair<int, string[]> oEntry in oDevice.scheduled)
			{
				if (oEntry.Value[0] == sId)
				{
					return oEntry.Key;
				}
			}
			throw new Exception(sId + " not scheduled");
		}

		// From the game's start: a pause posts the shipped notifications (Game.json's group: a lapsed
		// player's reminders a day and three days on; lives are full, so no refill one) through the
		// Renrobex plug-in (whose Java side answers through the engine's AndroidJavaClass); on resume
		// the one whose time has passed is credited, and the one still to come is cancelled uncredited.
		[Fact]
		public void APauseSchedulesNotificationsAndTheResumeCreditsTheFiredOneAndCancelsTheOther()
		{
			StartOnANewFolder();

			EngineLoop.SendToAll("OnApplicationPause", true);

			RenrobexNotifications oDevice = RenrobexNotifications.instance;
			Assert.Equal(2, oDevice.scheduled.Count);
			int nFired = RequestCode(oDevice, "lapsed_1d");
			int nPending = RequestCode(oDevice, "lapsed_3d");

			// The first one's time comes while the game is away: its saved fire time moves an hour
			// into the past, as the clock would take it.
			string sPosted = LocalSaveData.getString("PostedLocalNotifications", string.Empty);
			string[] sEntries = sPosted.Split('|');
			for (int i = 0; i < sEntries.Length; i++)
			{
				string[] sFields = sEntries[i].Split(',');
				if (sFields[0] == "lapsed_1d")
				{
					sFields[1] = DateTime.UtcNow.AddHours(-1).ToString("u");
					sEntries[i] = string.Join(",", sFields);
				}
			}
			LocalSaveData.setString("PostedLocalNotifications", string.Join("|", sEntries));
			Analytics.sent.Clear();
			int nCoins = Coins();

			EngineLoop.SendToAll("OnApplicationPause", false);

			Hashtable oFired = Assert.Single(Analytics.sent.FindAll(e => (string)e["call"] == "TrackMessage" && (string)e["state"] == "fired"));
			Assert.Equal("lapsed_1d_NewV2", oFired["kind"]);
			Assert.Contains(nPending, oDevice.cancelled);
			Assert.Contains(nFired, oDevice.cancelled);
			Assert.Empty(oDevice.scheduled);
			Assert.False(LocalSaveData.hasKey("PostedLocalNotifications"));
			// Only the fired one's coins reach the logged-in player's wallet, through the gift popup,
			// which lists them as a coin row (GiftDisplayRes).
			EngineLoop.Step(2);
			UIGiftPresent oPopup = Assert.Single(UnityEngine.Object.FindObjectsOfType<UIGiftPresent>());
			UIPurchaseContentsListItemGold oRow = oPopup.GetComponentInChildren<UIPurchaseContentsListItemGold>(true);
			Assert.Equal("30", oRow.m_Label.text);
			Assert.True(Player.Host.Execute("click gift_collect", TextWriter.Null));
			Assert.Equal(nCoins + 30, Coins());
		}

		// A lapsed player's reward whose gift popup is still up when the game quits is kept: the next
		// start offers it again, and it lands once.
		[Fact]
		public void ARewardLeftOnItsPopupAtQuitIsOfferedAgainAndLandsOnce()
		{
			string sFolder = Path.Combine(Path.GetTempPath(), "social-notification-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sFolder);
			zUserManager.Reset();
			UserWorld.StartPastTheIntro(sFolder);
			UserWorld.RunUntil(() => CParseWrapper.IsLoggedIn && !Sync.isSyncing && Map.Get != null);
			Player.Host.Quit();
			LocalSaveData.setString("PostedLocalNotifications", "lapsed_1d," + DateTime.UtcNow.AddHours(-1).ToString("u"));
			LocalSaveData.save();
			zUserManager.Reset();
			Player.Host.Start(sFolder);
			UserWorld.RunUntil(() => CParseWrapper.IsLoggedIn && !Sync.isSyncing && UnityEngine.Object.FindObjectsOfType<UIGiftPresent>().Length == 1);
			Player.Host.Quit();

			zUserManager.Reset();
			Player.Host.Start(sFolder);
			UserWorld.RunUntil(() => CParseWrapper.IsLoggedIn && !Sync.isSyncing && UnityEngine.Object.FindObjectsOfType<UIGiftPresent>().Length == 1);
			EngineLoop.Step(60);
			int nCoins = Coins();
			Player.Host.Execute("click gift_collect", TextWriter.Null);
			Player.Host.Execute("click gift_close", TextWriter.Null);
			EngineLoop.Step(120);

			Assert.Equal(nCoins + 30, Coins());
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIGiftPresent>());
		}

		// A lapsed player's reminder due late in the evening, inside a quiet window that runs past
		// midnight (22:00 to 08:00), is put off to the window's end the next morning.
		[Fact]
		public void AReminderDueInsideQuietHoursThatRunPastMidnightIsPutOffToTheirEnd()
		{
			StartOnANewFolder();
			zLocalNotification.instance.m_NotificationGlobalExclusionTime = new List<int> { 22, 8 };
			DateTime oEvening = DateTime.Today.AddDays(1).AddHours(23.5);
			zLocalNotification.instance.m_NotificationGroupList[0].m_Notifications.Find(n => n.m_ID == "lapsed_1d").m_AddDays = (float)(oEvening - DateTime.Now).TotalDays;

			EngineLoop.SendToAll("OnApplicationPause", true);

			string sPosted = Array.Find(LocalSaveData.getString("PostedLocalNotifications", string.Empty).Split('|'), s => s.StartsWith("lapsed_1d,"));
			DateTime oFireDate = DateTime.Parse(sPosted.Split(',')[1], CultureInfo.InvariantCulture);
			Assert.Equal(oEvening.Date.AddDays(1).AddHours(8), oFireDate, TimeSpan.FromMinutes(1));
		}

		// On a device whose calendar is not the Gregorian one (Thai), the reminders posted at a pause
		// and not yet due are cancelled at the resume without their rewards.
		[Fact]
		public void AResumeOnADeviceWithAnotherCalendarCreditsNoReminderNotYetDue()
		{
			StartOnANewFolder();
			EngineLoop.SendToAll("OnApplicationPause", true);
			Analytics.sent.Clear();

			CultureInfo oCulture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			try
			{
				EngineLoop.SendToAll("OnApplicationPause", false);
			}
			finally
			{
				CultureInfo.CurrentCulture = oCulture;
			}

			Assert.Empty(Analytics.sent.FindAll(e => (string)e["call"] == "TrackMessage" && (string)e["state"] == "fired"));
			Assert.Empty(RenrobexNotifications.instance.scheduled);
		}
	}
}
