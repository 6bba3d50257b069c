/*
 * Schedules local push notifications when the app pauses or quits, and credits their rewards and
 * cancels them when it resumes or finishes loading. Notification definitions live in serialized
 * groups, and remote GameConfig JSON can overwrite or extend them. Post picks the group named by
 * GetGroupType and runs each candidate through the blocked-ID set and Notification.ShouldPost,
 * which also works out the fire date. It then prunes by exclusion lists and exclusive time
 * windows, schedules what is left through RenrobexPlugin and saves "ID,fireDate[,postID]" records.
 * CreditAndClearAll reads those records back, credits rewards for entries whose time has passed,
 * remembers one-time IDs, cancels every scheduled post and clears m_bPosted so the next Post
 * starts fresh. UpdateForCurrentPuzzleLevel prepares the level-specific copies that Post adds
 * while the player sits on an unpassed max level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Other code reaches this component through the static instance property, which OnEnable sets.
/// Notification.ShouldPost reads sessionStart and m_NotificationGlobalExclusionTime through that
/// same property, so an enabled instance must exist before any candidate is evaluated.
/// </summary>
public class zLocalNotification : MonoBehaviour {
  //! Every element in the array is a list of message IDs that are with equivalent alert text.
  [Serializable]
  public class EquivalentNotifications {
    /// <summary>
    /// Post scans each group in order, and as soon as any member is in the blocked set it adds
    /// every other member too. For example, if group {A,B,C} has A listed in
    /// "LocalNotificationsUsed", then B and C are not posted either.
    /// </summary>
    public System.String[] m_EquivalentNotifications;
  }

  [Serializable]
  public class QualifiedRewardSet {
    /// <summary>
    /// These tags go to GameConfig.qualifies. In CreditAndClearAll, the first set in
    /// m_OverrideRewards whose tags qualify replaces the notification's base rewards.
    /// </summary>
    public List<System.String>  m_Qualifications;
    public RewardSet            m_Rewards;

    public QualifiedRewardSet() {
    }

    /// <summary>
    /// Deep copy: the qualification list and the RewardSet are rebuilt, so editing the copy leaves
    /// pOther untouched. pOther's list and rewards must be non-null.
    /// </summary>
    public QualifiedRewardSet( QualifiedRewardSet pOther) {
      m_Qualifications  = new List<System.String>( pOther.m_Qualifications);
      m_Rewards         = new RewardSet( pOther.m_Rewards);
    }
  }

  /// <summary>
  /// Text tags and login filters for one variant of a notification. The tags are resolved through
  /// Localize only when the variant is picked.
  /// </summary>
  [Serializable]
  public class DisplayData {
    public System.String    m_Msg               = null;    
    public System.String    m_TitleAndroid      = null;
    public System.String    m_TickerAndroid     = null;
    public System.String    m_ActionIOS         = null;
    /// <summary>
    /// A variant qualifies when m_ConnectedToFB is set and the user is logged in, or when
    /// m_NotConnectedToFB is set and the user is not. With both left true, it qualifies in either
    /// state.
    /// </summary>
    public System.Boolean   m_ConnectedToFB     = true;
    public System.Boolean   m_NotConnectedToFB  = true;

    public DisplayData() {    
    }

    public DisplayData( DisplayData pOther) {
      m_Msg               = pOther.m_Msg;
      m_TitleAndroid      = pOther.m_TitleAndroid;
      m_TickerAndroid     = pOther.m_TickerAndroid;
      m_ActionIOS         = pOther.m_ActionIOS;
      m_ConnectedToFB     = pOther.m_ConnectedToFB;
      m_NotConnectedToFB  = pOther.m_NotConnectedToFB;
    }
  }

  [Serializable]
  public class ConfigurationData {
    /// <summary>
    /// ShouldPost reads this name as a boolean through Config.getValue, falling back to m_Default.
    /// The notification is rejected unless the result equals m_Required.
    /// </summary>
    public System.String    m_Variable;
    public System.Boolean   m_Default;
    public System.Boolean   m_Required;

    public ConfigurationData() {      
    }
  }


  [Serializable]
  public class Notification {
    /// <summary>
    /// The numeric order of these values is the first sort key in PrunePotentialListForPriority.
    /// ShouldPost gives each value its own way to derive the base fire date.
    /// </summary>
    public enum eEvent {
      LapsedOnSessionStart  = 0,
      LapsedOnSessionEnd    = 1,
      NextQuest             = 2,
      NextDailyReward       = 3,
      LivesRefilled         = 4,
      LastIAP               = 5,
      EnergyRefilled        = 6
    }

    /// <summary>
    /// The numbering differs from System.DayOfWeek, where Sunday is 0, so ConvertDayOfWeek maps one
    /// to the other. Any (0) means no weekday restriction.
    /// </summary>
    public enum eDay {
      Any           = 0,
      Monday        = 1,
      Tuesday       = 2,
      Wednesday     = 3,
      Thursday      = 4,
      Friday        = 5,
      Saturday      = 6,
      Sunday        = 7
    }

    /// <summary>
    /// Per-level copies made in UpdateForCurrentPuzzleLevel append ":" and a level name or set
    /// index to this ID. CreditAndClearAll strips that suffix to find the template again.
    /// </summary>
    public System.String                  m_ID                                = null;
    public List<DisplayData>              m_DisplayDataList                   = null;   //! One DisplayData will be randomly chosen from the list
    public eEvent                         m_Event                             = 0;      //! Notification will be triggered by an event
    /// <summary>
    /// Sets the pruning order in PrunePotentialListForDenials: higher values are handled first and
    /// can claim exclusive time windows before lower ones.
    /// </summary>
    public System.Int32                   m_EventMatchPriority                = 0;
    public System.Single                  m_AddDays                           = 0;      //! Notification will be pushed forward X days from the event
    /// <summary>
    /// Lower bound on how soon after "now" the notification may fire. ShouldPost raises it to at
    /// least 0.01 hours (36 seconds) when zero or negative.
    /// </summary>
    public System.Single                  m_MinHoursLater                     = 0;
    public System.Boolean                 m_OneTimeOnly                       = false;  //! One time only
    /// <summary>
    /// A comma-separated list of 1-based level numbers. When this is non-empty, the group's own
    /// entry is always rejected, and only the copies built by UpdateForCurrentPuzzleLevel for those
    /// levels can post.
    /// </summary>
    public System.String                  m_TriggerOncePerLevel               = null;
    public System.Single                  m_ExclusiveHours                    = 0;      //! Only one notification of this type can be posted within X hours of this notification
    public System.Int32                   m_CurrentLevelFailCount             = 0;      //! Notification will be triggered after failing the current level X times
    public System.Int32                   m_DayWinCount                       = 0;      //! Notification will be triggered after daily winning X times
    public System.Int32                   m_MaxDayWinCount                    = 0;      //! Notification must be posted before daily winning count this much
    /// <summary>
    /// Both level bounds compare against the max level's zero-based levelIndex, and a value of 0
    /// disables that bound.
    /// </summary>
    public System.Int32                   m_MinLevel                          = 0;
    public System.Int32                   m_MaxLevel                          = 0;
    public System.Int32                   m_LocalHourStart                    = 0;      //! Triggering event cannot lead to posting time early than X hours local time
    public System.Int32                   m_LocalHourEnd                      = 0;      //! Triggering event cannot lead to posting time later then X hours local time
    public eDay                           m_ExclusiveDay                      = 0;
    /// <summary>
    /// The IDs listed here are removed from the whole candidate set by any candidate that passed
    /// ShouldPost, even one that is itself pruned later.
    /// </summary>
    public List<System.String>            m_ExcludedIDs                       = null;
    public List<System.String>            m_Qualifications                    = null;
    public List<ConfigurationData>        m_Configurations                    = null;
    public RewardSet                      m_Rewards                           = null;
    public List<QualifiedRewardSet>       m_OverrideRewards                   = null;
    public System.Boolean                 m_BadgeIcon                         = false;  //! To use as the NewMessage to build badging count for iOS
    public System.Boolean                 m_Disabled                          = false;

    public Notification() {
    }

    /// <summary>
    /// Deep-copies display data, rewards and override rewards. The ConfigurationData entries are
    /// shared, because only their list is copied. m_TriggerOncePerLevel and m_Disabled are not
    /// copied, so the copy keeps their defaults of null and false. Every list field and m_Rewards
    /// of pOther must be non-null.
    /// </summary>
    public Notification( Notification pOther) {
      m_ID                      = pOther.m_ID;
      m_DisplayDataList         = new List<DisplayData>( pOther.m_DisplayDataList.Count);
      for ( System.Int32 i = 0; i < pOther.m_DisplayDataList.Count; ++i) {
        m_DisplayDataList.Add( new DisplayData( pOther.m_DisplayDataList[i]));
      }
      m_Event                   = pOther.m_Event;
      m_EventMatchPriority      = pOther.m_EventMatchPriority;
      m_AddDays                 = pOther.m_AddDays;
      m_MinHoursLater           = pOther.m_MinHoursLater;
      m_OneTimeOnly             = pOther.m_OneTimeOnly;
      m_ExclusiveHours          = pOther.m_ExclusiveHours;
      m_CurrentLevelFailCount   = pOther.m_CurrentLevelFailCount;
      m_DayWinCount             = pOther.m_DayWinCount;
      m_MaxDayWinCount          = pOther.m_MaxDayWinCount;
      m_MinLevel                = pOther.m_MinLevel;
      m_MaxLevel                = pOther.m_MaxLevel;
      m_LocalHourStart          = pOther.m_LocalHourStart;
      m_LocalHourEnd            = pOther.m_LocalHourEnd;
      m_ExclusiveDay            = pOther.m_ExclusiveDay;
      m_ExcludedIDs             = new List<System.String>( pOther.m_ExcludedIDs);
      m_Qualifications          = new List<System.String>( pOther.m_Qualifications);
      m_Rewards                 = new RewardSet( pOther.m_Rewards);
      m_OverrideRewards         = new List<QualifiedRewardSet>( pOther.m_OverrideRewards.Count);
      for ( System.Int32 i = 0; i < pOther.m_OverrideRewards.Count; ++i) {
        m_OverrideRewards.Add( new QualifiedRewardSet( pOther.m_OverrideRewards[i]));
      }
      m_Configurations          = new List<ConfigurationData>( pOther.m_Configurations);
      m_BadgeIcon               = pOther.m_BadgeIcon;
    }

    /// <summary>
    /// Decides whether this notification can be scheduled now, and if so sets fireDate to the local
    /// time at which it should fire. The checks run in order: display variants, level range,
    /// per-level flag, qualifications, config switches, rewards, fail and win counts,
    /// event-specific base time, day offset and minimum delay, global quiet hours, local hour
    /// window and weekday. Any failed check returns false, and fireDate may already have been
    /// changed by then, so callers use it only on true.
    /// </summary>
    public System.Boolean ShouldPost( ref System.DateTime fireDate, ProgressTracking.Level pMaxLevel, System.Int32 nCurrentLevelFail, System.Int32 nDayWinCount, System.Boolean bPuzzleNotification) {
      if ( m_Disabled) return false;
      System.Boolean bIsLoggedIn = ZFacebook.IsLoggedIn;
      // At least one display variant must match the current login state, or nothing could be
      // shown. FormatDisplayData repeats this filter and relies on it not being empty.
      List<DisplayData>   lValid = m_DisplayDataList.FindAll( ( DisplayData dd) => { return ( dd.m_ConnectedToFB && bIsLoggedIn) || ( dd.m_NotConnectedToFB && !bIsLoggedIn); });
      if ( lValid.Count <= 0) {
        return false;
      } 
      if ( ( m_MinLevel != 0) && ( pMaxLevel != null) && ( pMaxLevel.levelInfo.levelIndex < m_MinLevel)) {
        return false;
      }
      if ( ( m_MaxLevel != 0) && ( pMaxLevel != null) && ( pMaxLevel.levelInfo.levelIndex > m_MaxLevel)) {
        return false;
      }
      // bPuzzleNotification is true only for the copies in m_pCurrentPuzzleLevelNotifications.
      if ( !bPuzzleNotification && !String.IsNullOrEmpty( m_TriggerOncePerLevel)) {
        return false;
      }
      if ( !GameConfig.qualifies( m_Qualifications)) {
        return false;
      }
      for ( System.Int32 i = 0; i < m_Configurations.Count; ++i) {
        // Each listed config flag must equal its required value. For example, Variable "X",
        // Default true, Required false posts only once config explicitly sets X to false.
        if ( Config.getValue<System.Boolean>( m_Configurations[i].m_Variable, m_Configurations[i].m_Default) != m_Configurations[i].m_Required) return false;
      }
      if ( m_Rewards.unusable) {
        return false;
      }
      // Threshold checks are skipped when their field is 0. Win counts accept the range
      // [m_DayWinCount, m_MaxDayWinCount] inclusive. For example, 2 and 5 admit daily wins 2
      // through 5.
      if ( ( m_CurrentLevelFailCount > 0) && ( nCurrentLevelFail < m_CurrentLevelFailCount)) {
        return false;
      }
      if ( ( m_DayWinCount > 0) && ( nDayWinCount < m_DayWinCount)) {
        return false;
      }
      if ( ( m_MaxDayWinCount > 0) && ( nDayWinCount > m_MaxDayWinCount)) {
        return false;
      }
      if ( ( m_Event == eEvent.LapsedOnSessionStart)) {
        // Lapsed-on-start counts from when the current session began, which is reset on resume,
        // rather than from now.
        fireDate = zLocalNotification.instance.sessionStart;
      } else if ( ( m_Event == eEvent.LapsedOnSessionEnd)) {
        fireDate = System.DateTime.Now;
      } else if ( ( m_Event == eEvent.NextQuest)) {
        // The player can switch this category off through a local save flag, which defaults to
        // enabled.
        if ( !LocalSaveData.getBool( "EnableLocalNotifications_NextQuest", true)) {
          return false;
        }
        System.Boolean  bPictoQuest = false;
        if ( ( pMaxLevel != null) && pMaxLevel.levelInfo.hasQuests && pMaxLevel.mainPassed) {
          bPictoQuest = true;
        }
        if ( !bPictoQuest) {
          return false;
        }
        // DateTime.MinValue from the quest lookup means there is no next quest. A time already
        // past is also rejected, because the quest is then available now.
        fireDate  = zFriendFlixUser.getQuestNextTime( zCurrentUser.instance);        
        if ( fireDate == System.DateTime.MinValue) {
          return false;
        }
        if ( fireDate < System.DateTime.Now) {
          return false;
        }
      } else if ( m_Event == eEvent.NextDailyReward) {
        // This event type is never posted.
        return false;
      } else if ( m_Event == eEvent.LivesRefilled) {
        if ( !LocalSaveData.getBool( "EnableLocalNotifications_LivesRefilled", true)) {
          return false;
        }
        Game  pGame = Game.Get;
        if ( pGame == null) {
          return false;
        }
        ProgressTracking  pProgress = pGame.progressTracking;
        if ( pProgress == null) {
          return false;
        }
        ProgressTracking.Life pLife = pProgress.GetLife( ProgressTracking.LifeType.LifeType_Standard);
        // Only scheduled while the standard life pool is empty. With lives left, a refill message
        // would make no sense.
        if ( pLife == null || pLife.lives > 0) {
          return false;
        }
        // Turns the UTC refill moment into local time by adding the remaining span to local now.
        // For example, full at 15:00 UTC when UtcNow is 14:30 gives local now plus 30 minutes.
        fireDate = System.DateTime.Now + ( pLife.DateTimeFullUTC - System.DateTime.UtcNow);
      } else if ( m_Event == eEvent.EnergyRefilled) {
        if ( !LocalSaveData.getBool( "EnableLocalNotifications_LivesRefilled", true)) {
          return false;
        }
        Game  pGame = Game.Get;
        if ( pGame == null) {
          return false;
        }
        ProgressTracking  pProgress = pGame.progressTracking;
        if ( pProgress == null) {
          return false;
        }
        // Same flow as LivesRefilled, but for the streak-event life pool. It is gated by the same
        // local save flag.
        ProgressTracking.Life pLife = pProgress.GetLife( ProgressTracking.LifeType.LifeType_StreakEvent);
        if ( pLife == null || pLife.lives > 0) {
          return false;
        }
        fireDate = System.DateTime.Now + ( pLife.DateTimeFullUTC - System.DateTime.UtcNow);
      } else if ( m_Event == eEvent.LastIAP) {
        // The last purchase date comes from local save data, and the notification is skipped when
        // no purchase was ever recorded.
        fireDate = LocalSaveData.getDate( "IAPLastDate", System.DateTime.MinValue);
        if ( fireDate == System.DateTime.MinValue) return false;
      }
      // Negative day offsets are treated as 0. The result is then held to no earlier than now plus
      // m_MinHoursLater. For example, LapsedOnSessionEnd at 20:00 with AddDays 1 and MinHoursLater
      // 2 gives 20:00 the next day, since that is after today's 22:00.
      fireDate = fireDate.AddDays( Mathf.Max( 0, m_AddDays));
      System.DateTime lowestTime  = System.DateTime.Now.AddHours( Mathf.Max( 0.01f, m_MinHoursLater));
      if ( fireDate < lowestTime) {
        fireDate = lowestTime;
      }
      //Global Timing exclusion, after defined hours move it global suppression time
      System.DateTime  globalCheckTimeUTC = fireDate.ToLocalTime();
      // The global list is read as (startHour, endHour) pairs, so it must hold an even count. Both
      // tests use the hour of globalCheckTimeUTC, which holds fireDate converted with ToLocalTime
      // and is not updated by the shifts below.
      for ( System.Int32 checkTime = 0; checkTime < zLocalNotification.instance.m_NotificationGlobalExclusionTime.Count; checkTime = checkTime + 2) {
        // Covers a window that wraps past midnight (end < start) when the hour is at or after its
        // start. With pair 22,8 and a time of 23:20, adding 40 minutes gives 00:00, and adding
        // 24-23-1+8 = 8 hours gives 08:00 the next day.
        if(globalCheckTimeUTC.Hour >=  zLocalNotification.instance.m_NotificationGlobalExclusionTime[checkTime] && zLocalNotification.instance.m_NotificationGlobalExclusionTime[checkTime +1] < zLocalNotification.instance.m_NotificationGlobalExclusionTime[checkTime]){
          fireDate = fireDate.AddMinutes(60-globalCheckTimeUTC.Minute);
          fireDate = fireDate.AddHours(24 - globalCheckTimeUTC.Hour - 1 + zLocalNotification.instance.m_NotificationGlobalExclusionTime[checkTime +1]);
        }
        // Covers an hour before the pair's end. With pair 22,8 and a time of 05:30, adding 30
        // minutes gives 06:00, and adding 8-5 = 3 hours gives 09:00.
        if(globalCheckTimeUTC.Hour <  zLocalNotification.instance.m_NotificationGlobalExclusionTime[checkTime +1]) {
          fireDate = fireDate.AddMinutes(60-globalCheckTimeUTC.Minute);
          fireDate = fireDate.AddHours(zLocalNotification.instance.m_NotificationGlobalExclusionTime[checkTime +1] - globalCheckTimeUTC.Hour);
        }
      }

      // The local hour window applies only when both bounds are non-zero, and the end is
      // exclusive. With start 9 and end 21, hours 9 through 20 pass. The test uses the hour from
      // before the quiet-hour shift.
      if ( ( m_LocalHourEnd != 0) && ( m_LocalHourStart != 0)) {
        
        if ( ( globalCheckTimeUTC.Hour < m_LocalHourStart) || ( globalCheckTimeUTC.Hour > ( m_LocalHourEnd - 1))) {
          return false;
        }
      }
      // The weekday is also taken from the time before the quiet-hour shift.
      if ( ( m_ExclusiveDay != eDay.Any) && ( m_ExclusiveDay != ConvertDayOfWeek( globalCheckTimeUTC.DayOfWeek))) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Maps the .NET enum, where Sunday is 0, onto eDay, where Sunday is 7. Any is returned only
    /// for a value outside the seven named days.
    /// </summary>
    private eDay ConvertDayOfWeek( DayOfWeek dow) {
      switch ( dow) {
        case DayOfWeek.Monday:    return eDay.Monday;
        case DayOfWeek.Tuesday:   return eDay.Tuesday;
        case DayOfWeek.Wednesday: return eDay.Wednesday;
        case DayOfWeek.Thursday:  return eDay.Thursday;
        case DayOfWeek.Friday:    return eDay.Friday;
        case DayOfWeek.Saturday:  return eDay.Saturday;
        case DayOfWeek.Sunday:    return eDay.Sunday;
      }
      return eDay.Any;
    }

    /// <summary>
    /// Picks one variant at random among those valid for the current login state, and returns a new
    /// DisplayData with every text tag passed through Localize. The login flags are left at their
    /// defaults on the result. The login state is read again here, so it is expected to match the
    /// earlier ShouldPost call.
    /// </summary>
    public virtual DisplayData FormatDisplayData() {
      System.Boolean      bIsLoggedIn = ZFacebook.IsLoggedIn;
      List<DisplayData>   lValid      = m_DisplayDataList.FindAll( ( DisplayData dd) => { return ( dd.m_ConnectedToFB && bIsLoggedIn) || ( dd.m_NotConnectedToFB && !bIsLoggedIn); });
      // The integer overload of Random.Range excludes the upper bound, so any index from 0 to
      // Count-1 can be drawn.
      System.Int32        nChoice     = UnityEngine.Random.Range( 0, lValid.Count);
      DisplayData         pChoice     = lValid[nChoice];
      DisplayData         pConverted  = new DisplayData();
      pConverted.m_Msg                = Localize( pChoice.m_Msg);
      pConverted.m_TitleAndroid       = Localize( pChoice.m_TitleAndroid);
      pConverted.m_TickerAndroid      = Localize( pChoice.m_TickerAndroid);
      pConverted.m_ActionIOS = Localize( pChoice.m_ActionIOS);
      return pConverted;
    }
  }

  [Serializable]
  public class MapRewardNotification : Notification {
    /// <summary>
    /// Set by Post from the latest unfinished chapter before the candidate is evaluated. It fills
    /// the {0} placeholder in each text.
    /// </summary>
    private System.Int32 m_nChapterNumber;

    //  CONSTRUCTORS.  :  :  :  :  :  :  :  :  :  :  :  :  :
    public MapRewardNotification() : base() {
    }

    //  PUBLIC METHODS  :  :  :  :  :  :  :  :  :  :  :  :  :
    public void SetChapterNumber( System.Int32 nChapterNumber) {
      m_nChapterNumber = nChapterNumber;
    }
    
    /// <summary>
    /// After the base class has localized the texts, each is run through string.Format with the
    /// chapter number. A tag "Chapter {0}" with chapter 3 becomes "Chapter 3".
    /// </summary>
    public override DisplayData FormatDisplayData() {
      DisplayData pFormatted        = base.FormatDisplayData();
      pFormatted.m_Msg              = string.Format( pFormatted.m_Msg, m_nChapterNumber);
      pFormatted.m_TitleAndroid     = string.Format( pFormatted.m_TitleAndroid, m_nChapterNumber);
      pFormatted.m_TickerAndroid    = string.Format( pFormatted.m_TickerAndroid, m_nChapterNumber);
      pFormatted.m_ActionIOS        = string.Format( pFormatted.m_ActionIOS, m_nChapterNumber);
      return pFormatted;
    }
  }

  [Serializable]
  public class MapRewardNotificationData {
    /// <summary>
    /// Passed to MapRewards.FindLatestUncompletedEndChapterReward as the stars-remaining limit for
    /// choosing which chapter reward to advertise.
    /// </summary>
    public System.Int32               m_StarsRemainingThreshold;
    public MapRewardNotification      m_Notification;
  }

  /// <summary>
  /// One candidate that survived ShouldPost, paired with the local fire date it computed. Both
  /// pruning passes and PostPotentialList work on lists of these.
  /// </summary>
  private class PotentialNotificationData {
    public Notification m_pNotification;
    public System.DateTime m_oFireDate;
  }

  [Serializable]
  public class NotificationGroup {
    /// <summary>
    /// Post and CreditAndClearAll find a group by comparing this string, with GetGroupType for
    /// posting and the saved group name for crediting.
    /// </summary>
    public System.String              m_GroupType;
    public List<Notification>         m_Notifications;
    public MapRewardNotificationData  m_LatestMapRewardNotificationData;
    /// <summary>
    /// The three Notification slots below and the map-reward one are templates.
    /// UpdateForCurrentPuzzleLevel and Post copy or configure them, and CreditAndClearAll falls
    /// back to them when a posted ID is not in m_Notifications.
    /// </summary>
    public Notification               m_LevelNotificationLapsed;
    public Notification               m_LevelNotificationRefill;
    public Notification               m_ChapterNotificationLapsedNearComplete;
  }

  private const System.String sLabel      = "zLocalNotifs: ";   
  /// <summary>
  /// Default group name used when no posted group was saved. No group of that name needs to exist,
  /// since crediting then just skips reward lookup.
  /// </summary>
  private const System.String OLD_GROUP_TYPE  = "Old";

  /// <summary>
  /// Marked Conditional on DEBUG, so calls to these empty helpers are dropped from builds without
  /// that symbol.
  /// </summary>
  [System.Diagnostics.Conditional( "DEBUG")]
  private static void DebugAddBlockedReason( System.String sID, System.String sReason) {
  }

  [System.Diagnostics.Conditional( "DEBUG")]
  private static void DebugAddPosted( System.String sID, System.String sFireDate) {
  }

  [System.Diagnostics.Conditional( "DEBUG")]
  private static void DebugReport() {
  }

  /// <summary>
  /// Start or end of an exclusive time window, tagged with the ID that created it.
  /// PrunePotentialListForDenials always adds these in (start, end) pairs.
  /// </summary>
  public class ExclusionTime {
    public String ID {
      get;
      private set;
    }
    public DateTime Time {
      get;
      private set;
    }
    public ExclusionTime(String id, DateTime time) {
      ID = id;
      Time = time;
    }
  }

  /// <summary>
  /// One pending entry for the batched Android call. Entries are collected when stacking is enabled
  /// and handed over together in PostPotentialList.
  /// </summary>
  public class StackedNotificationItem {
    public StackedNotificationItem() {
    }


    public string Title {
      get;
      set;
    }

    public string Message {
      get;
      set;
    }

    public string Ticker {
      get;
      set;
    }

    public string NotificationData {
      get;
      set;
    }

    public long SecondsFromNow {
      get;
      set;
    }
  }

  public System.String              m_SmallIcon;    //! For Google Play Store Android notifications
  public System.String              m_LargeIcon;

  /// <summary>
  /// A fixed post ID for the whole stacked batch. CreditAndClearAll always cancels this ID, because
  /// the stacked path saves no per-entry post IDs.
  /// </summary>
  private static readonly int ANDROID_STACKED_NOTIFICATION_ID = 1234;

  /// <summary>
  /// Pairs of local hours (start, end) read by Notification.ShouldPost to push fire times out of
  /// quiet periods. See the loop there.
  /// </summary>
  public List<int>                  m_NotificationGlobalExclusionTime;
  public EquivalentNotifications[]  m_EquivalentNotifications;
  public List<NotificationGroup>    m_NotificationGroupList;
  /// <summary>
  /// Static, so once DisableAllNewNotifications is called it stays set for the life of the process.
  /// PostPotentialList then returns before scheduling or saving anything.
  /// </summary>
  private static System.Boolean                                 ms_bDisableAllNewNotifications          = false;
  /// <summary>
  /// Set by LocalLoad after GameConfig has loaded. Post and CreditAndClearAll do nothing until it
  /// is true.
  /// </summary>
  private System.Boolean                                       bLocalLoaded                            = false;
  /// <summary>
  /// Level-specific copies built by UpdateForCurrentPuzzleLevel. Post uses them only while
  /// m_nCurrentPuzzleLevelIndex equals the max level's index and its main goal is not passed.
  /// </summary>
  private List<Notification>                                   m_pCurrentPuzzleLevelNotifications      = new List<Notification>();
  private System.Int32                                         m_nCurrentPuzzleLevelIndex              = -1;
  private System.Char[]                                        m_comma                                 = new []{ ',' };
  /// <summary>
  /// Cleared and refilled on every Post, then pruned and scheduled in place.
  /// </summary>
  private List<PotentialNotificationData>                      m_pPotentialNotificationList            = new List<PotentialNotificationData>();
  /// <summary>
  /// True from a successful Post until the next CreditAndClearAll. It keeps the quit handler from
  /// posting twice, and makes a second Post clear the earlier schedule first.
  /// </summary>
  private System.Boolean                                       m_bPosted                               = false;
  private static List<System.String>                           m_sDebugBlocked                         = new List<System.String>();
  private static List<System.String>                           m_sDebugPosted                          = new List<System.String>();
  private ZEventBank                                           m_EventBank                             = null;
  /// <summary>
  /// Filled only by HackBuildLocalizationOverrides, which runs on quit, and read by Localize. On
  /// the pause path it keeps whatever the last build left in it.
  /// </summary>
  private static Dictionary<System.String, System.String>      m_HackNotificationTextOverrides         = new Dictionary<System.String, System.String>();

  public static zLocalNotification instance {
    get;
    private set;
  }

  /// <summary>
  /// Local time at which the current session began. It is set in OnEnable and on each resume, and
  /// ShouldPost uses it as the base for LapsedOnSessionStart.
  /// </summary>
  public System.DateTime sessionStart {
    get;
    private set;
  }

  //
  // Methods
  //
  private void Start() {
    // Registers the localized game title and play text with the native plugin together with both
    // icons.
    RenrobexPlugin.SetKeepAliveNotificationData( Localization.Get( "#UI_GameTitle"), Localization.Get( "#UI_GameTitlePlay"), m_SmallIcon, m_LargeIcon);
    // LocalLoad runs only after GameConfig has loaded. Until then Post and CreditAndClearAll
    // return early, so a pause before loading schedules nothing.
    GameConfig.ExecuteAfterLoad( LocalLoad);
    CheckLaunchedFromLocalNotification();
  }

  /// <summary>
  /// Runs before Start, so instance and sessionStart are ready for any event delivered afterwards.
  /// </summary>
  private void OnEnable() {
    sessionStart  = System.DateTime.Now;
    instance      = this;
    // The event bank routes pause, quit and config-update events to the handlers below. OnDisable
    // removes all of them again.
    m_EventBank   = new ZEventBank( new ZEventBank.ListenerSet[]{
        ZEventBank.Listener<ApplicationPauseEvent>  ( OnApplicationPauseEvent)
      , ZEventBank.Listener<ApplicationQuitEvent>   ( OnApplicationQuitEvent)
      , ZEventBank.Listener<GameConfigUpdatedEvent> ( OnGameConfigUpdateEvent)
    });
  }

  private void OnDisable() {
    if ( m_EventBank != null) {
      m_EventBank.RemoveAll();
    }
  }

  private void OnGameConfigUpdateEvent( GameConfigUpdatedEvent e) {
    UpdateLocalNotifications();
  }

  /// <summary>
  /// Applies remote overrides to the serialized definitions. Each GameConfig value under the
  /// "LocalNotifications" prefix is a JSON object with "Group", "NotificationId" and
  /// "Notification", and the last is itself a JSON string for a Notification. The matching
  /// definition in the named group is overwritten field by field, or a new one is appended to
  /// m_Notifications. It runs on every config update and at the end of CreditAndClearAll.
  /// </summary>
  private void UpdateLocalNotifications() {
    foreach ( KeyValuePair<System.String, System.String> kvp in GameConfig.GetPrefixSet( "LocalNotifications")) {
      if ( !string.IsNullOrEmpty ( kvp.Value)) {
        // Values are decoded as a Hashtable with numbers as doubles. Only the three string fields
        // are read, and any that is missing stays empty.
        Hashtable  pProperties   = ZMiniJSON.Decode( kvp.Value, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
        System.String  sGroup    = string.Empty;
        System.String  sID       = string.Empty;
        System.String  sProperty = string.Empty;

        JSONHelper.TryGetString( pProperties, "Group", ref sGroup);
        JSONHelper.TryGetString( pProperties, "NotificationId", ref sID);
        JSONHelper.TryGetString( pProperties, "Notification", ref sProperty);

        for ( int i = 0; i < m_NotificationGroupList.Count; ++i) {
          if ( sGroup == m_NotificationGroupList[i].m_GroupType) {
            List<Notification> lNotifications = m_NotificationGroupList[i].m_Notifications;
            Notification pNotification = null;
            // There is no break, so if IDs repeat, the last match in the list is the one
            // overwritten.
            for ( int j = 0; j <lNotifications.Count; ++j) {
              if ( lNotifications[j].m_ID == sID) {
                pNotification = lNotifications[j];
              }
            }
            // The dedicated template slots are checked only when the ID is not in the main list.
            // Each slot and the map-reward notification must be non-null here.
            if ( pNotification == null && m_NotificationGroupList[i].m_ChapterNotificationLapsedNearComplete.m_ID == sID) {
              pNotification = m_NotificationGroupList[i].m_ChapterNotificationLapsedNearComplete;
            }
            if ( pNotification == null && m_NotificationGroupList[i].m_LevelNotificationLapsed.m_ID == sID) {
              pNotification = m_NotificationGroupList[i].m_LevelNotificationLapsed;
            }
            if ( pNotification == null && m_NotificationGroupList[i].m_LevelNotificationRefill.m_ID == sID) {
              pNotification = m_NotificationGroupList[i].m_LevelNotificationRefill;
            }
            if ( pNotification == null && m_NotificationGroupList[i].m_LatestMapRewardNotificationData.m_Notification.m_ID == sID) {
              pNotification = m_NotificationGroupList[i].m_LatestMapRewardNotificationData.m_Notification;
            }
            if ( pNotification != null) {
              JsonUtility.FromJsonOverwrite( sProperty, pNotification);
            } else {
              // An unknown ID becomes a new entry built from the JSON alone. It takes its ID from
              // that JSON, so later passes find it in the list and overwrite it rather than
              // appending again.
              pNotification = new Notification();
              JsonUtility.FromJsonOverwrite( sProperty, pNotification);
              m_NotificationGroupList[i].m_Notifications.Add( pNotification);
            }
          }
        }
      }
    }
  }

  private void OnApplicationQuitEvent( ApplicationQuitEvent e) {
    // A pause normally comes before quit and has already posted. The text overrides are rebuilt
    // here only on this path, before the quit-time post.
    if ( !m_bPosted) {
      HackBuildLocalizationOverrides();
      Post();
    }
  }

  //  PRIVATE METHODS  :  :  :  :  :  :  :  :  :  :  :  :  :
  private void OnApplicationPauseEvent( ApplicationPauseEvent e) {
    // Backgrounding schedules notifications for the time away. Coming back resets the session
    // start, records any notification tap, credits fired notifications and cancels everything
    // still pending.
    if ( e.pause) {
      Post();
    } else {
      sessionStart = System.DateTime.Now;
      CheckLaunchedFromLocalNotification();
      CreditAndClearAll();
    }
  }

  /// <summary>
  /// Asks the Android activity class through a JNI static call for the data of the notification
  /// that launched the app, which that call also clears. A non-empty result is reported as a click.
  /// </summary>
  private void CheckLaunchedFromLocalNotification() {
  using ( var pActivityClassForExtras = new AndroidJavaClass( "com.wellezo.WellezoUnityActivity.WellezoUnityActivity")) {
    System.String sResult = pActivityClassForExtras.CallStatic<System.String>( "GetAndClearLocalNotification");
    if ( !string.IsNullOrEmpty( sResult)) {
      Analytics.TrackLocalNotifClick(sResult);
    }
  }
  }

  private void SendLaunchedFromAnalytics(System.String sData) {       
    Analytics.TrackLocalNotifClick(sData);
  }

  /// <summary>
  /// Parses "tag:text,tag:text" from GameConfig into a tag-to-text map, only when the language code
  /// is "en". Any other language leaves the map empty. An entry that does not split into exactly
  /// two non-empty parts is skipped, and a repeated tag makes Dictionary.Add throw.
  /// </summary>
  private static void HackBuildLocalizationOverrides() {
    //
    // Relies on Config being loaded and pulling in the Localization config from console.
    //   On first app load, it won't be set until the 2nd app load.
    //
    m_HackNotificationTextOverrides.Clear();
    if ( zApplication.instance.languageCode != "en") {
      return;
    }
    System.String  sOverrideString;
    if ( GameConfig.TryGetString( "LocalNotificationTextOverridesABTest", out sOverrideString)) { 
      System.String[]   lOverrides = sOverrideString.Split( new System.Char[]{ ',' }, System.StringSplitOptions.RemoveEmptyEntries);
      if ( lOverrides != null) {
        for ( System.Int32 i = 0; i < lOverrides.Length; ++i) {
          System.String[] lPair = lOverrides[i].Split( new System.Char[]{ ':' }, System.StringSplitOptions.RemoveEmptyEntries);
          if ( lPair != null && lPair.Length == 2) {
            m_HackNotificationTextOverrides.Add( lPair[0], lPair[1]);
          }
        }
      }
    }
  }

  public static System.String Localize( System.String sTag) {
    System.String   sOverride;
    // TryGetValue leaves sOverride null on a miss, which selects the localization lookup.
    m_HackNotificationTextOverrides.TryGetValue( sTag, out sOverride);
    System.String   sMsg = ( sOverride == null) ? Localization.Get( sTag) : sOverride;
    sMsg = sMsg.Replace( "@FacebookName", zCurrentUser.instance.getString( zUser.data.FirstName));
    sMsg = sMsg.Replace( "@DailyWins",    LocalSaveData.getInt( "DayWinCount", 0).ToString());
    if ( Game.Get != null && Game.Get.progressTracking != null && Game.Get.progressTracking.maxLevel != null && Game.Get.progressTracking.maxLevel.levelInfo != null) {
      sMsg = sMsg.Replace( "@ChapterName", Localization.Get( Game.Get.progressTracking.maxLevel.levelInfo.puzzleLevelSet.m_ChapterName));
      sMsg = sMsg.Replace( "@ChapterIndex", Game.Get.progressTracking.maxLevel.levelInfo.puzzleLevelGame.getLevelSetIndex( Game.Get.progressTracking.maxLevel.levelInfo.levelIndex).ToString());
      // levelIndex is zero-based, so 0 is shown as "1".
      sMsg = sMsg.Replace( "@LevelIndex", ( Game.Get.progressTracking.maxLevel.levelInfo.levelIndex + 1).ToString());
    }
    return sMsg;
  }

  private static System.String GetGroupType() {
    return "NewV2";
  }

  /// <summary>
  /// Builds and schedules the full notification set. It needs the local load, Config and a valid
  /// GameConfig. When a set is already posted, that set is credited and cancelled first, so only
  /// one set is ever scheduled.
  /// </summary>
  private void Post() {
    if ( !bLocalLoaded || !Config.isLoaded || !GameConfig.isValid) {
      return;
    }
    if ( m_bPosted) {
      CreditAndClearAll();
    }
    GameConfig.BuildAll();
    // The blocked set combines remotely blocked IDs from Config with one-time IDs already used on
    // this device, and both are comma-separated. Empty entries are dropped, so an empty string
    // blocks nothing.
    HashSet<System.String> pInitialBlockedSet   = new HashSet<System.String>( Config.getValue( "NotificationsBlocked", string.Empty).Split( m_comma, System.StringSplitOptions.RemoveEmptyEntries));
    pInitialBlockedSet.UnionWith( LocalSaveData.getString( "LocalNotificationsUsed", string.Empty).Split( m_comma, System.StringSplitOptions.RemoveEmptyEntries));
    for ( System.Int32 i = 0; i < m_EquivalentNotifications.Length; ++i) {
      System.String[] lGroup = m_EquivalentNotifications[i].m_EquivalentNotifications;
      for ( System.Int32 h = 0; h < lGroup.Length; ++h) {
        if ( pInitialBlockedSet.Contains( lGroup[h])) {
          //
          // At least one member is blocked, block the rest
          //
          for ( System.Int32 j = 0; j < lGroup.Length; ++j) {
            if ( !pInitialBlockedSet.Contains( lGroup[j])) {
              pInitialBlockedSet.Add( lGroup[j]);
            }
          }
          break;
        }
      }
    }

    ProgressTracking.Level  pMaxLevel       = null;
    if ( Game.Get != null && Game.Get.progressTracking != null) {
      pMaxLevel   = Game.Get.progressTracking.maxLevel;
    }
    // Local counters for fails on the current level and wins today, which feed the count
    // thresholds in ShouldPost.
    System.Int32            nCurrentLevelFail   = LocalSaveData.getInt( "FailedCurrentLevelCount", 0);
    System.Int32            nDayWinCount        = LocalSaveData.getInt( "DayWinCount", 0);
    m_pPotentialNotificationList.Clear();
    System.String           sGroup              = GetGroupType();
    // When no group matches GetGroupType, nothing is scheduled and m_bPosted stays false.
    NotificationGroup       pGroup              = m_NotificationGroupList.Find( ( NotificationGroup g) => { return g.m_GroupType == sGroup; });
    if ( pGroup != null) {
      pGroup.m_Notifications.ForEach( ( Notification n) => { TryAdd( n, pInitialBlockedSet, pMaxLevel, nCurrentLevelFail, nDayWinCount); });
      // Level-specific copies are considered only while the player is still on the level they were
      // built for and has not passed its main goal.
      if ( pMaxLevel != null && !pMaxLevel.mainPassed && ( m_nCurrentPuzzleLevelIndex == pMaxLevel.levelInfo.levelIndex)) {
        m_pCurrentPuzzleLevelNotifications.ForEach( ( Notification n) => { TryAdd( n, pInitialBlockedSet, pMaxLevel, nCurrentLevelFail, nDayWinCount, bPuzzleNotifications: true); });
      }
      System.Int32 nChapter;
      System.Int32 nRemaining;
      System.Int32 nStreakEvent;
      // The chapter found is zero-based, so the message shows nChapter + 1.
      if ( MapRewards.instance.FindLatestUncompletedEndChapterReward( pGroup.m_LatestMapRewardNotificationData.m_StarsRemainingThreshold, out nChapter, out nRemaining, out nStreakEvent)) { 
        pGroup.m_LatestMapRewardNotificationData.m_Notification.SetChapterNumber( nChapter + 1);
        TryAdd( pGroup.m_LatestMapRewardNotificationData.m_Notification, pInitialBlockedSet, pMaxLevel, nCurrentLevelFail, nDayWinCount);
      }
      // Only denial pruning runs here. What survives is ordered by ascending m_EventMatchPriority,
      // and PostPotentialList schedules in that order.
      PrunePotentialListForDenials();
      System.Boolean      bBadgingEnabled = Config.getValue( "EnableAppBadgeIcons", true);
      PostPotentialList( sGroup, bBadgingEnabled);
      m_bPosted   = true;
    }
  }

  /// <summary>
  /// Adds one candidate with its computed fire date when it has a non-empty ID that is not blocked
  /// and it passes ShouldPost.
  /// </summary>
  private void TryAdd( Notification pNotification, HashSet<System.String> pInitialBlockedSet, ProgressTracking.Level pMaxLevel, System.Int32 nCurrentLevelFail, System.Int32 nDayWinCount, System.Boolean bPuzzleNotifications = false) {
    
    if ( String.IsNullOrEmpty( pNotification.m_ID)) {
      return;
    }
    if ( pInitialBlockedSet.Contains( pNotification.m_ID)) {
      return;
    }
    // ShouldPost overwrites this for every event type it handles. The value is kept only when
    // ShouldPost returns true.
    System.DateTime   oFireDate = System.DateTime.MinValue;
    if ( pNotification.ShouldPost( ref oFireDate, pMaxLevel, nCurrentLevelFail, nDayWinCount, bPuzzleNotifications)) {
      PotentialNotificationData pData = new PotentialNotificationData();
      pData.m_pNotification = pNotification;
      pData.m_oFireDate = oFireDate;
      m_pPotentialNotificationList.Add( pData);
    }
  }

  /// <summary>
  /// Keeps only the highest-priority candidate among those with the same event whose fire dates
  /// fall within one minute of each other. The list is sorted by event, then fire date, then
  /// priority, and walked from the end. Each entry is compared with the last entry kept as a base,
  /// and a new event, or a time a minute or more away, becomes the next base.
  /// </summary>
  private void PrunePotentialListForPriority() {
    if ( m_pPotentialNotificationList.Count <= 1) {
      return;
    }
    m_pPotentialNotificationList.Sort( ( PotentialNotificationData pData1, PotentialNotificationData pData2) => { 
      System.Int32 nOrder = ( ( System.Int32) pData1.m_pNotification.m_Event).CompareTo( ( System.Int32) pData2.m_pNotification.m_Event);
      if ( nOrder == 0) {
        System.Int32 nOrder2 = pData1.m_oFireDate.CompareTo( pData2.m_oFireDate);
        if ( nOrder2 == 0) {
          return pData1.m_pNotification.m_EventMatchPriority.CompareTo( pData2.m_pNotification.m_EventMatchPriority);
        } else {
          return nOrder2;
        }
      } else {
        return nOrder;
      }
    });
    PotentialNotificationData     pBase   = AIUtils.Last( m_pPotentialNotificationList);
    Notification.eEvent           eBase   = pBase.m_pNotification.m_Event;
    System.DateTime               oBase   = pBase.m_oFireDate;    
    Notification                  pTop    = pBase.m_pNotification;
    System.Int32                  nTop    = pTop.m_EventMatchPriority;
    for ( System.Int32 i = m_pPotentialNotificationList.Count - 1; i >= 0 ; --i) {
      PotentialNotificationData pData   = m_pPotentialNotificationList[i];
      System.Boolean            bEvent  = false;
      if ( pData.m_pNotification.m_Event == eBase) {
        TimeSpan    pTimespan   = ( pData.m_oFireDate - oBase).Duration();
        // Days, Hours and Minutes all being 0 means less than one minute apart. For example, 30
        // seconds counts as a match and 90 seconds does not.
        if ( pTimespan.Days == 0 && pTimespan.Hours == 0 && pTimespan.Minutes == 0) {
          bEvent  = true;
        }
      }
      if ( bEvent) {
        // Equal priority keeps both, and only strictly lower ones are dropped. Removing at i
        // leaves the lower indices still to be visited unchanged.
        if ( pData.m_pNotification.m_EventMatchPriority < nTop) {
          m_pPotentialNotificationList.RemoveAt( i);
        }
      } else {
        eBase   = pData.m_pNotification.m_Event;
        oBase   = pData.m_oFireDate;    
        pTop    = pData.m_pNotification;
        nTop    = pTop.m_EventMatchPriority;
      }
    }
  }

  /// <summary>
  /// Removes candidates named in any candidate's m_ExcludedIDs, and enforces m_ExclusiveHours
  /// windows. Candidates are handled from highest to lowest priority, and each survivor with
  /// exclusive hours claims a window around its own fire date. Later ones firing strictly inside a
  /// window from another ID are removed.
  /// </summary>
  private void PrunePotentialListForDenials() {
    HashSet<System.String>        pExcludeSet       = new HashSet<System.String>();
    List<ExclusionTime>           lTimeExclusions   = new List<ExclusionTime>();
    for ( System.Int32 i = 0; i < m_pPotentialNotificationList.Count; ++i) {
      Notification pNotification = m_pPotentialNotificationList[i].m_pNotification;
      pExcludeSet.UnionWith( pNotification.m_ExcludedIDs);
    }

    // Ascending sort followed by a backward loop means the highest priority is processed first.
    // RemoveAt(i) then never shifts an index that is still to be visited.
    m_pPotentialNotificationList.Sort( ( PotentialNotificationData pData1, PotentialNotificationData pData2) => { return pData1.m_pNotification.m_EventMatchPriority.CompareTo( pData2.m_pNotification.m_EventMatchPriority); });
    Debug.Log( "LOCALNOTIFICATIONS: Blocked Notification List: " + string.Join(", ", pExcludeSet.ToArray()));
    for ( System.Int32 i = m_pPotentialNotificationList.Count - 1; i >= 0 ; --i) {
      PotentialNotificationData pData   = m_pPotentialNotificationList[i];
      System.Boolean            bPrune  = false;
      if ( pExcludeSet.Contains( pData.m_pNotification.m_ID)) {
        bPrune  = true;
      }
      else {
        // Windows are stored as consecutive (start, end) pairs, so the loop steps by two. A window
        // made by this same ID is skipped, so duplicate entries of one ID do not block each other.
        for ( int n = 0; n < lTimeExclusions.Count - 1; n = n + 2) {
          ExclusionTime ex = lTimeExclusions[n];
          if (ex.ID == pData.m_pNotification.m_ID) {
            continue;
          }
          ExclusionTime ex2 = lTimeExclusions[n+1];

          // Both bounds are exclusive, so a fire date exactly on a window edge survives.
          if (pData.m_oFireDate > ex.Time && pData.m_oFireDate < ex2.Time) {
            bPrune  = true;
          }
        }
      }

      if (!bPrune) {
        Notification pNotification = m_pPotentialNotificationList[i].m_pNotification;
        if (pNotification.m_ExclusiveHours > 0) {
          DateTime dateTime = m_pPotentialNotificationList[i].m_oFireDate;
          // The window spans 0.49 times the exclusive hours on each side of the fire date. For
          // example, 10 hours gives ±4.9 hours, nearly 10 hours in total, centred on the fire
          // time.
          lTimeExclusions.Add(new ExclusionTime(pNotification.m_ID, dateTime.AddHours( -0.49f * pNotification.m_ExclusiveHours)));
          lTimeExclusions.Add(new ExclusionTime(pNotification.m_ID, dateTime.AddHours( 0.49f * pNotification.m_ExclusiveHours)));
        }
      }

      if ( bPrune) {
        
        m_pPotentialNotificationList.RemoveAt( i);
      }
    }
  }

  private void DebugPost( Notification notification) {
  }

  /// <summary>
  /// Schedules each surviving candidate through the plugin and records "ID,UTC fire date" for every
  /// one, plus ",postID" when it was scheduled on its own. The records are joined with "|" and
  /// saved together with the group name for CreditAndClearAll.
  /// </summary>
  private void PostPotentialList( System.String sGroup, System.Boolean bBadgingEnabled ) {
    if ( ms_bDisableAllNewNotifications) {
      return;
    }
    List<System.String>   lPostedValues = new List<System.String>();
    System.Int32          nBadge        = 0;
    List<StackedNotificationItem>             pAndroidStackableNotifications    = null;

    // Config switch, off by default. When it is on, every candidate goes into one stacked Android
    // call instead of separate ones.
    if (Config.getValue<System.Boolean>("StackAndroidLocalNotifications", defaultValue: false)) {
      pAndroidStackableNotifications = new List<StackedNotificationItem>();
    }

    for ( System.Int32 i = 0; i < m_pPotentialNotificationList.Count; ++i) {
      PotentialNotificationData   pData         = m_pPotentialNotificationList[i];
      Notification                pNotification = pData.m_pNotification;
      // The "u" format gives a sortable UTC string ending in Z. CreditAndClearAll parses it back
      // to local time.
      System.String               sFireDate     = pData.m_oFireDate.ToUniversalTime().ToString( "u");
      // Display text is chosen and localized only now, at post time, so placeholders reflect the
      // state at the moment of posting.
      DisplayData                 pDisplayData  = pNotification.FormatDisplayData();

      if ( bBadgingEnabled && pNotification.m_BadgeIcon) {
        nBadge++;
      }

      System.String               sMsg          = pDisplayData.m_Msg;
      // Seconds from now until the local fire date, truncated. ShouldPost kept this at least 36
      // seconds.
      System.Int64                nSeconds      = ( System.Int64) pData.m_oFireDate.Subtract( System.DateTime.Now).TotalSeconds;

      if (pAndroidStackableNotifications != null) {
        StackedNotificationItem item = new StackedNotificationItem();
        item.Title = pDisplayData.m_TitleAndroid;
        item.Message = sMsg;
        item.Ticker = pDisplayData.m_TickerAndroid;
        item.NotificationData = pNotification.m_ID;
        item.SecondsFromNow = nSeconds;
        pAndroidStackableNotifications.Add (item);

        lPostedValues.Add( pNotification.m_ID + "," + sFireDate);
      } else {
        // Passing -1 as the last argument lets the plugin assign the post ID it returns. That ID
        // is saved so the post can be cancelled later.
        Int32 nPostID = RenrobexPlugin.scheduleNotification( nSeconds, pDisplayData.m_TitleAndroid, sMsg, pDisplayData.m_TickerAndroid, pNotification.m_ID, instance.m_SmallIcon, instance.m_LargeIcon, -1);

        lPostedValues.Add( pNotification.m_ID + "," + sFireDate + "," + nPostID.ToString());
      }
    }

    if (pAndroidStackableNotifications != null && pAndroidStackableNotifications.Count > 0) {
      // The batch is ordered by time until firing, so index 0 is the first to appear.
      pAndroidStackableNotifications.Sort(((n1, n2) => (int) (n1.SecondsFromNow - n2.SecondsFromNow)));
      long[] sSeconds = new long[pAndroidStackableNotifications.Count];
      string[] sTitles = new string[pAndroidStackableNotifications.Count];
      string[] sContents = new string[pAndroidStackableNotifications.Count];
      string[] sTickers = new string[pAndroidStackableNotifications.Count];
      string[] sNotificationIDs = new string[pAndroidStackableNotifications.Count];
      for(int i = 0; i < pAndroidStackableNotifications.Count; ++i) {
        
        sSeconds[i]=pAndroidStackableNotifications[i].SecondsFromNow;
        // The first entry keeps its own title, and later ones use the localized "#New_Messages"
        // format with a running count. The second entry is formatted with 2, the third with 3, and
        // so on.
        if(i == 0)
          sTitles[i] = pAndroidStackableNotifications[i].Title;
        else {
          string test = Localization.Get("#New_Messages");
          sTitles[i] = string.Format(test, i + 1);
       }
        sContents[i] = pAndroidStackableNotifications[i].Message;
        sTickers[i] = pAndroidStackableNotifications[i].Ticker;
        sNotificationIDs[i] = pAndroidStackableNotifications[i].NotificationData;
      }
      RenrobexPlugin.scheduleStackedNotifications(sSeconds, sTitles, sContents, sTickers, sNotificationIDs, instance.m_SmallIcon, instance.m_LargeIcon, ANDROID_STACKED_NOTIFICATION_ID);
    }

    //
    // Keep track of which group was posted and when for cancellation.
    //
    LocalSaveData.setString( "PostedLocalNotificationsGroup", sGroup);
    // The saved records are the only source CreditAndClearAll has for crediting and cancelling, so
    // they are written even when the list is empty.
    LocalSaveData.setString( "PostedLocalNotifications", string.Join( "|", lPostedValues.ToArray()));
  }

  /// <summary>
  /// Callback for GameConfig.ExecuteAfterLoad. Marking the component as loaded and clearing
  /// immediately credits any notifications that fired while the app was closed.
  /// </summary>
  private void LocalLoad() {
    bLocalLoaded =  true;
    CreditAndClearAll();
  }

  public void DisableAllNewNotifications() {
    ms_bDisableAllNewNotifications = true;
  }

  /// <summary>
  /// Counterpart to Post: it settles the set recorded in local save data. For each record whose
  /// fire time has passed, it finds the definition, tracks an analytics "fired" message, credits
  /// one reward set and notes one-time IDs. It then cancels every saved post ID and the stacked ID,
  /// deletes the records, merges the one-time IDs into "LocalNotificationsUsed", clears m_bPosted
  /// and reapplies remote overrides.
  /// </summary>
  public void CreditAndClearAll() {
    if ( !bLocalLoaded || !Config.isLoaded) {
      return;
    }    
    HashSet<System.String>    pUsed     = new HashSet<System.String>();
    // When no group was saved, the "Old" name is used, and with no such group the rewards are not
    // credited, though the posts are still cancelled.
    System.String             sGroup    = LocalSaveData.getString( "PostedLocalNotificationsGroup", OLD_GROUP_TYPE);
    NotificationGroup         pGroup    = m_NotificationGroupList.Find( ( NotificationGroup g) => { return g.m_GroupType == sGroup; });
    System.String[]           alFired   = LocalSaveData.getString( "PostedLocalNotifications", string.Empty).Split('|');
    for ( System.Int32 i = 0; i < alFired.Length; ++i) {
      System.String[] sFields = alFired[i].Split( m_comma);
      // Empty or malformed records, such as the single empty string that Split returns for no
      // saved data, are skipped.
      if ( sFields.Length < 2) continue;
      DateTime   oFiredDate;
      // The saved "u" string ends in Z, and parsing it with DateTimeStyles.None yields local time,
      // so it compares directly with DateTime.Now.
      if ( pGroup != null && System.DateTime.TryParse( sFields[1], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out oFiredDate)) {
        System.Single fHoursLapsed = ( Single)( System.DateTime.Now - oFiredDate).TotalHours;
        // Only records whose fire time is already past are credited. Future ones are just
        // cancelled below.
        if ( fHoursLapsed > 0) {
          Notification pNotification = pGroup.m_Notifications.Find( ( Notification n) => { return n.m_ID == sFields[0]; });
          if ( pNotification == null) {
            // Level-specific IDs look like "base:suffix", so the part before the first ':' is
            // tried against the list, then against the template slots. When several slots share
            // the ID, the last check wins.
            System.String[] sSimple = sFields[0].Split( ':');
            pNotification = pGroup.m_Notifications.Find( ( Notification n) => { return n.m_ID == sSimple[0]; });
            if ( pNotification == null) {
              if ( sSimple[0] == pGroup.m_LevelNotificationLapsed.m_ID) {
                pNotification = pGroup.m_LevelNotificationLapsed;
              }
              if ( sSimple[0] == pGroup.m_ChapterNotificationLapsedNearComplete.m_ID) {
                pNotification = pGroup.m_ChapterNotificationLapsedNearComplete;
              }
              if ( sSimple[0] == pGroup.m_LevelNotificationRefill.m_ID) {
                pNotification = pGroup.m_LevelNotificationRefill;
              }
              if ( sSimple[0] == pGroup.m_LatestMapRewardNotificationData.m_Notification.m_ID) {
                pNotification = pGroup.m_LatestMapRewardNotificationData.m_Notification;
              }
            }
          }
          if ( pNotification != null) {
            //
            // Notification Found!
            //

            System.String sLocalNotifState = sFields[0] + "_" + pGroup.m_GroupType;
            // The state string joins the posted ID and the group name, for example
            // "Lapsed:Level12_NewV2", and it also forms the credit source label.
            Analytics.TrackMessage("local_notif", "fired", sLocalNotifState);
            //
            // Determine qualifying override rewards
            //
            System.Boolean      bPicked = false;
            // Only the first qualifying override set is credited. The base rewards are used only
            // when none qualifies.
            foreach ( QualifiedRewardSet pSet in pNotification.m_OverrideRewards) {
              if ( GameConfig.qualifies( pSet.m_Qualifications)) {
                zCrazyKitchenCredits.AddCredit( pSet.m_Rewards, "LocalNotification_" + sLocalNotifState);
                bPicked = true;
                break;
              }
            }
            if ( !bPicked) {
              zCrazyKitchenCredits.AddCredit( pNotification.m_Rewards, "LocalNotification_" + sLocalNotifState);
            }
            //
            // Insert Exclusions
            //
            if ( pNotification.m_OneTimeOnly) {
              // The full posted ID is stored, suffix included, so a one-time level copy is blocked
              // for that level only. Post checks the blocked set against the same full IDs.
              pUsed.Add( sFields[0]);
            }
          }
        }
      }
      // A third field exists only for records scheduled on their own. Each of these is cancelled
      // whether or not its time has passed.
      if ( sFields.Length > 2) {
        System.Int32  nPostID;
        if ( System.Int32.TryParse( sFields[2], out nPostID)) {
          RenrobexPlugin.cancelNotification( nPostID);
        }
      }
    }
    
    // Stacked batches have no per-record post ID, so the shared fixed ID is always cancelled.
    RenrobexPlugin.cancelNotification( ANDROID_STACKED_NOTIFICATION_ID);

    LocalSaveData.deleteKey( "PostedLocalNotifications");
    LocalSaveData.deleteKey( "PostedLocalNotificationsGroup");
    //
    // Keep track of which one-time notifications shown so far
    //
    if ( pUsed.Count > 0) {
      // New one-time IDs are merged with the saved ones, and HashSet drops duplicates, so the
      // stored comma list only grows.
      pUsed.UnionWith( LocalSaveData.getString( "LocalNotificationsUsed", string.Empty).Split( m_comma, System.StringSplitOptions.RemoveEmptyEntries));
      LocalSaveData.setString( "LocalNotificationsUsed", string.Join( ",", pUsed.ToArray()));
    }

    m_bPosted = false;
    // Remote overrides are reapplied after each clear, so the next Post uses current definitions.
    UpdateLocalNotifications();
    
  }

  /// <summary>
  /// Rebuilds the level-specific candidates for the level the player is on, and records its index
  /// for the check in Post. It copies the refill and lapsed templates with this level's own
  /// messages, and copies every group notification whose m_TriggerOncePerLevel lists this 1-based
  /// level number. It also copies the chapter near-complete template when the level set lists this
  /// level. Each copy gets an ID suffix, so one-time tracking and crediting stay per level or per
  /// chapter.
  /// </summary>
  public void UpdateForCurrentPuzzleLevel( PuzzleLevel pPuzzleLevel, System.Int32 nCurrentPuzzleLevelIndex, PuzzleLevelSet pCurrentPuzzleLevelSet, System.Int32 nCurrentPuzzleSetIndex) {
    m_pCurrentPuzzleLevelNotifications.Clear();
    m_nCurrentPuzzleLevelIndex    = nCurrentPuzzleLevelIndex;
    String  sGroup                = GetGroupType();
    // Both the level's notification group and this component's group are looked up by the same
    // GetGroupType name. The refill and lapsed copies need both.
    PuzzleLevel.NotificationGroup pPuzzleGroup      = pPuzzleLevel.m_AsCurrentNotificationGroupList.Find( ( PuzzleLevel.NotificationGroup g) => { return g.m_GroupType == sGroup; });
    NotificationGroup             pGroup            = m_NotificationGroupList.Find( ( NotificationGroup g) => { return g.m_GroupType == sGroup; });
    if( pPuzzleGroup != null && pGroup != null) {
      if ( !String.IsNullOrEmpty( pPuzzleGroup.m_HeartsRefilledMessage) && !pGroup.m_LevelNotificationRefill.m_Disabled) {
        Notification pHeartsRefillNotification = new Notification( pGroup.m_LevelNotificationRefill);
        // Only the first display variant's message is replaced, so the template must have at least
        // one variant. Any other variants keep the template text.
        pHeartsRefillNotification.m_DisplayDataList[0].m_Msg  = pPuzzleGroup.m_HeartsRefilledMessage;
        // Suffixing the level name gives each level its own ID for blocking and one-time tracking.
        // CreditAndClearAll cuts the suffix off at ':' to find the template.
        pHeartsRefillNotification.m_ID                        = pHeartsRefillNotification.m_ID + ":" + pPuzzleLevel.name;
        m_pCurrentPuzzleLevelNotifications.Add( pHeartsRefillNotification);
      }
      if ( !String.IsNullOrEmpty( pPuzzleGroup.m_LapsedMessage) && !pGroup.m_LevelNotificationLapsed.m_Disabled) {
        Notification pLapsedNotification = new Notification( pGroup.m_LevelNotificationLapsed);
        pLapsedNotification.m_DisplayDataList[0].m_Msg        = pPuzzleGroup.m_LapsedMessage;
        pLapsedNotification.m_ID                              = pLapsedNotification.m_ID + ":" + pPuzzleLevel.name;
        m_pCurrentPuzzleLevelNotifications.Add( pLapsedNotification);
      }
    }
    if ( pGroup != null) {
      // The 1-based level number as text, matched exactly against the comma-separated entries. "3"
      // matches "1,3,5", but an entry written " 3" with a space would not match.
      System.String   sLevelNumber    = ( nCurrentPuzzleLevelIndex + 1).ToString();
      foreach ( Notification pNotification in pGroup.m_Notifications) {
        if ( ( pNotification.m_TriggerOncePerLevel != null) && !pNotification.m_Disabled) {
          String[]      alNumbers               = pNotification.m_TriggerOncePerLevel.Split( ',');
          // Contains on the string array comes from LINQ and compares whole entries.
          if ( alNumbers.Contains( sLevelNumber)) {
            Notification  pLevelSpecificCopy  = new Notification( pNotification);
            pLevelSpecificCopy.m_ID            = pLevelSpecificCopy.m_ID + ":" + pPuzzleLevel.name;
            m_pCurrentPuzzleLevelNotifications.Add( pLevelSpecificCopy);
          }
        }
      }
      // The set's chapter-lapsed settings must be non-null whenever a level set is passed in. An
      // empty level list disables this copy.
      if ( pCurrentPuzzleLevelSet != null && !String.IsNullOrEmpty( pCurrentPuzzleLevelSet.m_ChapterLapsedNotification.m_LevelsToNotify) && !pGroup.m_ChapterNotificationLapsedNearComplete.m_Disabled) {
        System.String[]      alNumbers    = pCurrentPuzzleLevelSet.m_ChapterLapsedNotification.m_LevelsToNotify.Split( ',');
        if ( alNumbers.Contains( sLevelNumber)) {
          Notification  pNearCompleteNotification     = new Notification( pGroup.m_ChapterNotificationLapsedNearComplete);
          // This copy is suffixed with the set index rather than the level name, so its one-time
          // tracking applies to the whole chapter.
          pNearCompleteNotification.m_ID              = pNearCompleteNotification.m_ID + ":" + nCurrentPuzzleSetIndex.ToString();
          pNearCompleteNotification.m_DisplayDataList[0].m_Msg = pCurrentPuzzleLevelSet.m_ChapterLapsedNotification.m_NotificationText;
          m_pCurrentPuzzleLevelNotifications.Add( pNearCompleteNotification);
        }
      }
    }
  }
}
