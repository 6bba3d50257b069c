using UnityEngine;

/// <summary>
/// Credits the player with a reward set the game promised outside play (a local notification's
/// reward on return, for one).
/// </summary>
public static class zCrazyKitchenCredits
{
	public static void AddCredit(RewardSet oRewards, string sSource)
	{
		if (oRewards == null || oRewards.unusable)
		{
			return;
		}
		foreach (RewardItem oItem in oRewards.m_Items)
		{
			zFriendFlixUser.acceptGift(oItem.m_GiftType, oItem.m_Quantity, true, sSource);
		}
		Debug.Log("Credited " + oRewards.m_Items.Count + " reward(s) from " + sSource);
	}
}
