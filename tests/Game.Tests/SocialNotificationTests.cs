using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	[Collection("Engine")]
	public class SocialNotificationTests : IDisposable
	{
		public SocialNotificationTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "social-notification-tests", Guid.NewGuid().ToString("N"));
			zUserManager.Reset();
			GameConfig.Reset();
			GameConfig.Load();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		static zLocalNotification.Notification Notification(string sId)
		{
			zLocalNotification.Notification oNotification = new zLocalNotification.Notification();
			oNotification.m_ID = sId;
			oNotification.m_Event = zLocalNotification.Notification.eEvent.LapsedOnSessionEnd;
			oNotification.m_DisplayDataList = new List<zLocalNotification.DisplayData> { new zLocalNotification.DisplayData() };
			oNotification.m_Rewards = new RewardSet();
			oNotification.m_Rewards.m_Items.Add(new RewardItem { m_GiftType = zFriendFlixUser.GiftTypes.Coins, m_Quantity = 30 });
			oNotification.m_OverrideRewards = new List<zLocalNotification.QualifiedRewardSet>();
			oNotification.m_ExcludedIDs = new List<string>();
			oNotification.m_Qualifications = new List<string>();
			oNotification.m_Configurations = new List<zLocalNotification.ConfigurationData>();
			return oNotification;
		}

		// Notifications posted on pause (scheduled through the Renrobex plug-in, whose Java side
		// answers as the engine's AndroidJavaClass stand-in does) are read back on resume: the one
		// whose time has passed is credited, the other is cancelled uncredited.
		[Fact]
		public void OnResumeAFiredNotificationIsCreditedAndAPendingOneCancelled()
		{
			GameObject oObject = new GameObject("zLocalNotification");
			oObject.SetActive(false);
			zLocalNotification oNotifications = oObject.AddComponent<zLocalNotification>();
			zLocalNotification.NotificationGroup oGroup = new zLocalNotification.NotificationGroup();
			oGroup.m_GroupType = "NewV2";
			oGroup.m_Notifications = new List<zLocalNotification.Notification> { Notification("lapsed_1d"), Notification("lapsed_3d") };
			oGroup.m_LevelNotificationLapsed = Notification("level_lapsed");
			oGroup.m_LevelNotificationRefill = Notification("level_refill");
			oGroup.m_ChapterNotificationLapsedNearComplete = Notification("chapter_near");
			oGroup.m_LatestMapRewardNotificationData = new zLocalNotification.MapRewardNotificationData();
			oGroup.m_LatestMapRewardNotificationData.m_Notification = new zLocalNotification.MapRewardNotification();
			oGroup.m_LatestMapRewardNotificationData.m_Notification.m_ID = "map_reward";
			oNotifications.m_NotificationGroupList = new List<zLocalNotification.NotificationGroup> { oGroup };
			oNotifications.m_NotificationGlobalExclusionTime = new List<int>();
			oNotifications.m_EquivalentNotifications = new zLocalNotification.EquivalentNotifications[0];
			oObject.SetActive(true);
			EngineLoop.Step(2);

			// What a pause posted a day ago left: one due an hour ago, one due in a day.
			int nPostId = RenrobexPlugin.scheduleNotification(3600, "title", "msg", "ticker", "lapsed_1d", "small", "large");
			LocalSaveData.setString("PostedLocalNotificationsGroup", "NewV2");
			LocalSaveData.setString("PostedLocalNotifications",
				"lapsed_1d," + DateTime.UtcNow.AddHours(-1).ToString("u") + "," + nPostId + "|lapsed_3d," + DateTime.UtcNow.AddDays(1).ToString("u") + ",7");
			Analytics.sent.Clear();

			ZEventSystem.Raise(new ApplicationPauseEvent(false));

			List<Hashtable> oFired = Analytics.sent.FindAll(e => (string)e["call"] == "TrackMessage" && (string)e["state"] == "fired");
			Hashtable oEntry = Assert.Single(oFired);
			Assert.Equal("lapsed_1d_NewV2", oEntry["kind"]);
			Assert.False(LocalSaveData.hasKey("PostedLocalNotifications"));
			// Only the fired one's coins are credited (kept for the wallet until a login).
			Assert.Equal(30, zCurrentUser.instance.getInt("PendingGiftCoins", 0, UserDataStore.Local));
		}
	}
}
