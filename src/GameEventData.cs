using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings of one game event, read from the "Data" table of its remote config entry: its
/// name and kind, its dates, who may play it, its screens and looks, and the bundles it needs.
/// Dates are device local time, as the event timers count them against DateTime.Now.
/// </summary>
[Serializable]
public class GameEventData
{
	public enum EventType
	{
		None,
		All,
		Collection,
		Streak,
	}

	// A cutscene played when the reward with this id is earned.
	[Serializable]
	public class CutsceneInfo
	{
		public string m_RewardID;
		public string m_Cutscene;
		public bool m_PlayEachTime;
	}

	// Sprites swapped for the event's own ones: m_SwapItems everywhere while the event runs,
	// m_SwapInEventPlayItems only in the event's map and puzzles (sprite name to new sprite name).
	[Serializable]
	public class EventLifeImages
	{
		public Hashtable m_SwapItems;
		public Hashtable m_SwapInEventPlayItems;
		public string m_AtlasString;
		public UIAtlas m_Atlas;
	}

	public string m_Name;
	public int m_Priority;
	public EventType m_EventType = EventType.None;

	public DateTime m_StartDate = DateTime.MinValue;
	public DateTime m_EndDate = DateTime.MinValue;
	public DateTime m_AnnouncementDate = DateTime.MinValue;
	public int m_MinLevel;

	public bool m_AlwaysActiveWhenAvailable;
	public bool m_CanReplayLevels;
	public bool m_EnableNodeIcons = true;
	public bool m_AnnouncementShowTimer = true;
	public bool m_Repeatable;

	public ProgressTracking.LifeType m_LifeType;
	public string m_StyleMap;
	public string m_HomeScreen;
	public string m_FinalizePopup;
	public string m_InfoPopup;
	public string m_SettingsPrefab;

	public List<string> m_AssetBundles = new List<string>();
	public List<string> m_PriorityAssetBundles = new List<string>();
	public List<CutsceneInfo> m_CutsceneInfo = new List<CutsceneInfo>();
	public EventLifeImages m_EventLifeImages;

	/// <summary>
	/// False when the table lacks a name, a start date or an end date, or ends before it starts.
	/// Without an announcement date the event is announced from its start.
	/// </summary>
	public bool FromJSON(Hashtable table)
	{
		if (table == null)
		{
			return false;
		}

		JSONHelper.TryGetString(table, "Name", ref m_Name);
		JSONHelper.TryGetInt(table, "Priority", ref m_Priority);
		TryGetEnum(table, "EventType", ref m_EventType);
		TryGetEnum(table, "LifeType", ref m_LifeType);

		bool bUTC = false;
		JSONHelper.TryGetBool(table, "DatesInUTC", ref bUTC);
		bool bHasStart = LiveOpsCommon.GetDateTimeFromJSON(table, "StartDate", ref m_StartDate, bUTC);
		bool bHasEnd = LiveOpsCommon.GetDateTimeFromJSON(table, "EndDate", ref m_EndDate, bUTC);
		if (!LiveOpsCommon.GetDateTimeFromJSON(table, "AnnouncementDate", ref m_AnnouncementDate, bUTC))
		{
			m_AnnouncementDate = m_StartDate;
		}
		JSONHelper.TryGetInt(table, "MinLevel", ref m_MinLevel);

		JSONHelper.TryGetBool(table, "AlwaysActiveWhenAvailable", ref m_AlwaysActiveWhenAvailable);
		JSONHelper.TryGetBool(table, "CanReplayLevels", ref m_CanReplayLevels);
		JSONHelper.TryGetBool(table, "EnableNodeIcons", ref m_EnableNodeIcons);
		JSONHelper.TryGetBool(table, "AnnouncementShowTimer", ref m_AnnouncementShowTimer);
		JSONHelper.TryGetBool(table, "Repeatable", ref m_Repeatable);

		JSONHelper.TryGetString(table, "StyleMap", ref m_StyleMap);
		JSONHelper.TryGetString(table, "HomeScreen", ref m_HomeScreen);
		JSONHelper.TryGetString(table, "FinalizePopup", ref m_FinalizePopup);
		JSONHelper.TryGetString(table, "InfoPopup", ref m_InfoPopup);
		JSONHelper.TryGetString(table, "SettingsPrefab", ref m_SettingsPrefab);

		m_AssetBundles = ReadStrings(table, "AssetBundles");
		m_PriorityAssetBundles = ReadStrings(table, "PriorityAssetBundles");

		m_CutsceneInfo.Clear();
		ArrayList oCutscenes = null;
		if (JSONHelper.TryGetArray(table, "CutsceneInfo", ref oCutscenes))
		{
			foreach (object oEntry in oCutscenes)
			{
				Hashtable oCutsceneTable = oEntry as Hashtable;
				if (oCutsceneTable == null)
				{
					continue;
				}
				CutsceneInfo oInfo = new CutsceneInfo();
				JSONHelper.TryGetString(oCutsceneTable, "RewardID", ref oInfo.m_RewardID);
				JSONHelper.TryGetString(oCutsceneTable, "Cutscene", ref oInfo.m_Cutscene);
				JSONHelper.TryGetBool(oCutsceneTable, "PlayEachTime", ref oInfo.m_PlayEachTime);
				m_CutsceneInfo.Add(oInfo);
			}
		}

		Hashtable oImages = null;
		if (JSONHelper.TryGetHashtable(table, "EventLifeImages", ref oImages))
		{
			m_EventLifeImages = new EventLifeImages();
			JSONHelper.TryGetHashtable(oImages, "SwapItems", ref m_EventLifeImages.m_SwapItems);
			JSONHelper.TryGetHashtable(oImages, "SwapInEventPlayItems", ref m_EventLifeImages.m_SwapInEventPlayItems);
			JSONHelper.TryGetString(oImages, "Atlas", ref m_EventLifeImages.m_AtlasString);
		}

		return !string.IsNullOrEmpty(m_Name) && bHasStart && bHasEnd && m_EndDate > m_StartDate;
	}

	private static List<string> ReadStrings(Hashtable table, string sKey)
	{
		List<string> oStrings = new List<string>();
		ArrayList oArray = null;
		if (JSONHelper.TryGetArray(table, sKey, ref oArray))
		{
			foreach (object oEntry in oArray)
			{
				string sEntry = oEntry as string;
				if (!string.IsNullOrEmpty(sEntry))
				{
					oStrings.Add(sEntry);
				}
			}
		}
		return oStrings;
	}

	// Enums come by name (any case) or by number; anything else leaves the value as it was.
	private static bool TryGetEnum<T>(Hashtable table, string sKey, ref T value) where T : struct
	{
		string sName = null;
		if (JSONHelper.TryGetString(table, sKey, ref sName))
		{
			T parsed;
			if (Enum.TryParse(sName.Trim(), true, out parsed))
			{
				value = parsed;
				return true;
			}
			return false;
		}
		return JSONHelper.GetEnum(table, sKey, ref value);
	}
}
