using System.Collections.Generic;

/// <summary>
/// The gifts one reward gives (a local notification's reward, for one). A set naming a gift type
/// this build does not know, or a quantity below one, is unusable: nothing of it may be promised.
/// </summary>
[System.Serializable]
public class RewardSet
{
	public List<RewardItem> m_Items = new List<RewardItem>();

	public RewardSet()
	{
	}

	public RewardSet(RewardSet oOther)
	{
		if (oOther != null && oOther.m_Items != null)
		{
			foreach (RewardItem oItem in oOther.m_Items)
			{
				m_Items.Add(new RewardItem(oItem));
			}
		}
	}

	public bool unusable
	{
		get
		{
			foreach (RewardItem oItem in m_Items)
			{
				if (oItem.m_GiftType == zFriendFlixUser.GiftTypes.invalid || oItem.m_Quantity < 1)
				{
					return true;
				}
			}
			return false;
		}
	}
}
