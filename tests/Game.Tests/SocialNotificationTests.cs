using System;
using System.Collections;
using System.Collections.Generic;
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

		static zLocalNotification.Notification Notification(string sId, float fAddDays)
		{
			zLocalNotification.Notification oNotification = new zLocalNotification.Notification();
			oNotification.m_ID = sId;
			oNotification.m_Event = zLocalNotification.Notification.eEvent.LapsedOnSessionEnd;
			oNotification.m_AddDays = fAddDays;
			oNotification.m_DisplayDataList = new List<zLocalNotification.DisplayData> { new zLocalNotification.DisplayData { m_Msg = "#UI_GameTitlePlay", m_TitleAndroid = "#UI_GameTitle", m_TickerAndroid = "#UI_GameTitle", m_ActionIOS = "#UI_GameTitlePlay" } };
			oNotification.m_Rewards = new RewardSet();
			oNotification.m_Rewards.m_Items.Add(new RewardItem { m_GiftType = zFriendFlixUser.GiftTypes.Coins, m_Quantity = 30 });
			oNotification.m_OverrideRewards = new List<zLocalNotification.QualifiedRewardSet>();
			oNotification.m_ExcludedIDs = new List<string>();
			oNotification.m_Qualifications = new List<string>();
			oNotification.m_Configurations = new List<zLocalNotification.ConfigurationData>();
			return oNotification;
		}

		// The game's notification group (Game.json ships none): two lapsed-player notifications,
		// one due soon, one in three days; the fixed level, chapter and map ones are off.
		static zLocalNotification.NotificationGroup Group()
		{
			zLocalNotification.NotificationGroup oGroup = new zLocalNotification.NotificationGroup();
			oGroup.m_GroupType = "NewV2";
			oGroup.m_Notifications = new List<zLocalNotification.Notification> { Notification("lapsed_1d", 0), Notification("lapsed_3d", 3) };
			oGroup.m_LevelNotificationLapsed = Notification("level_lapsed", 0);
			oGroup.m_LevelNotificationRefill = Notification("level_refill", 0);
			oGroup.m_ChapterNotificationLapsedNearComplete = Notification("chapter_near", 0);
			oGroup.m_LatestMapRewardNotificationData = new zLocalNotification.MapRewardNotificationData();
			oGroup.m_LatestMapRewardNotificationData.m_Notification = new zLocalNotification.MapRewardNotification();
			oGroup.m_LatestMapRewardNotificationData.m_Notification.m_ID = "map_reward";
			oGroup.m_LatestMapRewardNotificationData.m_Notification.m_Disabled = true;
			return oGroup;
		}

		static int Coins()
		{
			int nCoins = 0;
			CParseWrapper.User.TryGetInt("Coins", out nCoins);
			return nCoins;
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

		// From the game's start: a pause posts the notifications through the Renrobex plug-in (whose
		// Java side answers through the engine's AndroidJavaClass); on resume the one whose time has
		// passed is credited, and the one still to come is cancelled uncredited.
		[Fact]
		public void APauseSchedulesNotificationsAndTheResumeCreditsTheFiredOneAndCancelsTheOther()
		{
			string sFolder = Path.Combine(Path.GetTempPath(), "social-notification-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sFolder);
			zUserManager.Reset();
			Player.Host.Start(sFolder);
			EngineLoop.Step(5);
			zLocalNotification.instance.m_NotificationGroupList.Add(Group());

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
			// Only the fired one's coins reach the logged-in player's wallet, through the gift popup.
			EngineLoop.Step(2);
			Assert.True(Player.Host.Execute("click gift_collect", TextWriter.Null));
			Assert.Equal(nCoins + 30, Coins());
		}
	}
}
