/*
 * Fills m_PurchaseContentsList with the gifts of reward m_RewardID from the available event's
 * custom rewards, stopping without change if the list, event, rewards or reward is missing.
 * Rebuild repeats this on demand.
 */
using UnityEngine;

public class UIGameEventReward : MonoBehaviour
{
	public string m_RewardID;
	public UIPurchaseContentsList m_PurchaseContentsList;

	void OnEnable() 
	{
		if(m_PurchaseContentsList == null)
		{
			return;
		}

		GameEvent eventData = GameEventManager.get.availableEvent;
		if(eventData == null || eventData.m_CustomRewards == null)
		{
			return;
		}

		CustomReward reward = eventData.m_CustomRewards.GetReward(m_RewardID);
		if(reward == null)
		{
			return;
		}

		m_PurchaseContentsList.Setup(reward.gifts);
	}

	public void Rebuild()
	{
		OnEnable();
	}
}
