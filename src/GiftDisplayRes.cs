/*
 * Looks up the display settings (list prefab and quantity-based message) for a gift type, calling
 * LoadInstance with this resource path first if no instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiftDisplayRes : SimpleRes<GiftDisplayRes> {
	[System.Serializable]
	public class GiftInfo {
		public zFriendFlixUser.GiftTypes m_GiftType;
		public List<zFriendFlixUser.GiftTypes> m_AlsoFor;
		public string m_ListDisplayPrefab;
		public QuantityRangeStrings m_Message;
	}

	public List<GiftInfo> m_GiftInfos;

	public static GiftInfo GetGiftInfo(zFriendFlixUser.GiftTypes eGiftType) {
		if(instance == null) {
			LoadInstance("GiftDisplay/GiftDisplayRes", true);
		}

		return instance.InstanceGetGiftInfo(eGiftType);
	}

	public GiftInfo InstanceGetGiftInfo(zFriendFlixUser.GiftTypes eGiftType) {
		foreach(GiftInfo giftinfo in m_GiftInfos) {
			// The first entry wins, so an earlier entry's m_AlsoFor can shadow a later primary
			// match; m_AlsoFor may be null.
			if(giftinfo.m_GiftType == eGiftType || (giftinfo.m_AlsoFor != null && giftinfo.m_AlsoFor.Contains(eGiftType))) {
				return giftinfo;
			}
		}

		// No match returns null, so callers must handle unknown gift types.
		return null;
		
	}
}
