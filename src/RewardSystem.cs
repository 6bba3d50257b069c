using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the player a reward made of several gifts and presents it: the gifts are accepted at once
/// (so none is lost if the presentation never shows), then the display prefab, if any, is shown as a
/// modal dialog with the objects the extra data names switched on.
/// </summary>
public class RewardSystem
{
	public enum ExtraDataType
	{
		EnableObject,
	}

	public class RewardGift
	{
		public RewardGift(zFriendFlixUser.GiftTypes eGift, int nQuantity)
		{
			m_Gift = eGift;
			m_Quantity = nQuantity;
		}

		public zFriendFlixUser.GiftTypes m_Gift;
		public int m_Quantity;
	}

	public class ExtraData
	{
		public ExtraData(ExtraDataType eType, string sData)
		{
			m_Type = eType;
			m_Data = sData;
		}

		public ExtraDataType m_Type;
		public string m_Data;
	}

	static RewardSystem ms_Instance;

	public static RewardSystem instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new RewardSystem();
			}
			return ms_Instance;
		}
	}

	public void AddReward(string sDisplayPrefab, string sDescription, List<RewardGift> oGifts, List<ExtraData> oExtraData)
	{
		if (oGifts != null)
		{
			foreach (RewardGift oGift in oGifts)
			{
				zFriendFlixUser.acceptGift(oGift.m_Gift, oGift.m_Quantity, false, sDescription);
			}
		}

		if (string.IsNullOrEmpty(sDisplayPrefab) || UIGlobal.instance == null)
		{
			return;
		}
		GameObject oPrefab = Resources.Load(sDisplayPrefab) as GameObject;
		if (oPrefab == null)
		{
			return;
		}
		GameObject oDisplay = UIGlobal.instance.showModalDialog(oPrefab);
		if (oDisplay == null || oExtraData == null)
		{
			return;
		}
		foreach (ExtraData oExtra in oExtraData)
		{
			if (oExtra.m_Type == ExtraDataType.EnableObject)
			{
				foreach (Transform t in oDisplay.GetComponentsInChildren<Transform>(true))
				{
					if (t.name == oExtra.m_Data)
					{
						t.gameObject.SetActive(true);
					}
				}
			}
		}
	}
}
