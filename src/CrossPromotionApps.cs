using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Promotions of the company's other apps, from the remote config key "CrossPromotionApps": a
/// JSON list of apps, each with "AppID", the placements it shows at ("Events", e.g.
/// "map_screen"), the texture shown there ("MapImage") and, optionally, for how many days after
/// the player first saw it ("ShowDays"; 0 shows it for good). No key, no promotions.
/// </summary>
public class CrossPromotionApps
{
	private const string CONFIG_KEY = "CrossPromotionApps";
	private const string FIRST_SEEN_KEY_PREFIX = "CrossPromoFirstSeen_";

	public class CCrossPromoEventInfo
	{
		public string AppID;
		public string MapImage;
		public int ShowDays;
		public List<string> Events = new List<string>();

		private string FirstSeenKey
		{
			get { return FIRST_SEEN_KEY_PREFIX + AppID; }
		}

		public bool HasExpired()
		{
			if (ShowDays <= 0 || !LocalSaveData.hasKey(FirstSeenKey))
			{
				return false;
			}
			return DateTime.UtcNow > LocalSaveData.getDate(FirstSeenKey, DateTime.UtcNow).AddDays(ShowDays);
		}

		// Only the first sighting counts, so the days run from the first time the promotion showed.
		public void SaveFirstTimeSeen()
		{
			if (!LocalSaveData.hasKey(FirstSeenKey))
			{
				LocalSaveData.setDate(FirstSeenKey, DateTime.UtcNow, "o");
				LocalSaveData.save();
			}
		}
	}

	private static CrossPromotionApps ms_Instance;

	public static CrossPromotionApps instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new CrossPromotionApps();
			}
			return ms_Instance;
		}
	}

	/// <summary>
	/// The first configured app that shows at the placement and has not run its days out, or null.
	/// </summary>
	public CCrossPromoEventInfo GetCrossPromotionForEvent(string sEvent)
	{
		foreach (CCrossPromoEventInfo oInfo in ReadApps())
		{
			if (oInfo.Events.Contains(sEvent) && !string.IsNullOrEmpty(oInfo.MapImage) && !oInfo.HasExpired())
			{
				return oInfo;
			}
		}
		return null;
	}

	public Texture GetAppTexture(string sImage)
	{
		return ManagedTexture.Load(sImage);
	}

	public void UnloadAppTexture(Texture oTexture)
	{
		if (oTexture != null)
		{
			ManagedTexture.Free(oTexture);
		}
	}

	private static List<CCrossPromoEventInfo> ReadApps()
	{
		List<CCrossPromoEventInfo> oApps = new List<CCrossPromoEventInfo>();
		string sJson = Config.getValue(CONFIG_KEY, string.Empty);
		ArrayList oList = string.IsNullOrEmpty(sJson) ? null : ZMiniJSON.Decode(sJson, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
		if (oList == null)
		{
			return oApps;
		}
		foreach (object oEntry in oList)
		{
			Hashtable oTable = oEntry as Hashtable;
			if (oTable == null)
			{
				continue;
			}
			CCrossPromoEventInfo oInfo = new CCrossPromoEventInfo();
			JSONHelper.TryGetString(oTable, "AppID", ref oInfo.AppID);
			JSONHelper.TryGetString(oTable, "MapImage", ref oInfo.MapImage);
			JSONHelper.TryGetInt(oTable, "ShowDays", ref oInfo.ShowDays);
			ArrayList oEvents = null;
			if (JSONHelper.TryGetArray(oTable, "Events", ref oEvents))
			{
				foreach (object oEvent in oEvents)
				{
					if (oEvent is string)
					{
						oInfo.Events.Add((string)oEvent);
					}
				}
			}
			if (!string.IsNullOrEmpty(oInfo.AppID))
			{
				oApps.Add(oInfo);
			}
		}
		return oApps;
	}
}
