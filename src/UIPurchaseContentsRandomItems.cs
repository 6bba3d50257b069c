/*
 * Places reward items on randomly ordered marker slots. Each reward first takes one slot showing
 * its quantity, then extra copies of rewards fill the remaining slots until slots run out. For
 * every filled marker, its existing first child is hidden and a new item is spawned from the
 * prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPurchaseContentsRandomItems : MonoBehaviour 
{
    public GameObject[] m_AllMarkers;
    public GameObject m_ItemPrefab;

    public void Setup(List<CustomGift> rewards)
    {
        // A list of all the reward items
        List<CustomGift> bags = new List<CustomGift>();
        for (int i = 0; i < rewards.Count; ++i)
        {
            // Adds quantity minus one copies, so a reward of 3 adds 2, and a quantity of 0 or 1
            // adds none.
            for (int j = 0; j < (rewards[i].quantity - 1); ++j )
            {
                bags.Add(rewards[i]);
            }
        }

        AIUtils.Shuffle(bags);
        AIUtils.Shuffle(m_AllMarkers);

        // Randomizes the remaining items
        int maxItems = Mathf.Min(bags.Count + rewards.Count, m_AllMarkers.Length);
        int markerIndex = 0;
        // Needs at least as many markers as rewards, because each reward takes a marker without a
        // bounds check.
        for (; markerIndex < rewards.Count; ++markerIndex)
        {
            if (m_AllMarkers[markerIndex].transform.childCount > 0)
            {
                m_AllMarkers[markerIndex].transform.GetChild(0).gameObject.SetActive(false);
            }

            BuildSprite(m_AllMarkers[markerIndex].transform, rewards[markerIndex].gift, rewards[markerIndex].quantity);
        }
        for (int i = 0; markerIndex < maxItems; ++markerIndex, ++i)
        {
            if (m_AllMarkers[markerIndex].transform.childCount > 0)
            {
                m_AllMarkers[markerIndex].transform.GetChild(0).gameObject.SetActive(false);
            }

            // Copies still pass the reward's full quantity to the item setup.
            BuildSprite(m_AllMarkers[markerIndex].transform, bags[i].gift, bags[i].quantity);
        }

        SimpleRes<GiftDisplayRes>.ClearCache(true);
    }

    private void BuildSprite(Transform parent, zFriendFlixUser.GiftTypes type, int quantity)
    {
		GameObject itemRewardObject = NGUITools.AddChild(parent.gameObject, m_ItemPrefab);
		UIRewardConnector uiRewardConnector = itemRewardObject.GetComponent<UIRewardConnector>();
		uiRewardConnector.Setup(type, quantity, false);
    }
}
