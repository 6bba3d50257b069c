/*
 * Holds one reward as a gift type, a quantity and a percentage, all fixed by the constructor.
 */
using UnityEngine;

public class DailyChallengeReward {
	public zFriendFlixUser.GiftTypes m_RewardType { get; private set; }
	public double m_dRewardQuantity { get; private set; }
	public double m_dRewardPercentage { get; private set; }
	
	public DailyChallengeReward(zFriendFlixUser.GiftTypes gt, double dQuantity, double dPercentage) {
		m_RewardType = gt;
		m_dRewardQuantity = dQuantity;
		m_dRewardPercentage = dPercentage;
	}
	
	/// <summary>
	/// This overloads Equals rather than overriding object.Equals, so == and hashed collections do
	/// not use it. The doubles are compared exactly.
	/// </summary>
	public bool Equals(DailyChallengeReward other) {
		return m_RewardType == other.m_RewardType &&
			m_dRewardQuantity == other.m_dRewardQuantity &&
			m_dRewardPercentage == other.m_dRewardPercentage;
	}
}
