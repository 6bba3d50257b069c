/*
 * Defines purchasable content bundles and applies them. CustomPurchase holds an ID, its gifts and
 * its display settings, and reads and writes them as JSON; CustomGift is one gift type and
 * quantity. CustomPurchases indexes its Inspector purchase list by ID in Awake. FromJSON needs
 * that index to update matching entries in place. ApplyPurchases grants the gifts of the active
 * event's purchases that appear in that event's purchased content.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class CustomPurchase
{
    public string purchaseID;

    [Header("Gifts")]
    public List<CustomGift> gifts;

	[Header("Display")]
    public string displayPrefabOverride;
    public string requiredLevels;
    public List<int> requiredLevelList { set; get; }
    public bool repeatPerLevel;

	public void FromJSON(Hashtable table)
    {
        JSONHelper.TryGetString(table, "purchaseID", ref purchaseID);
        ArrayList rewards = null;
        JSONHelper.TryGetArray(table, "gifts", ref rewards);
        // Gifts are replaced wholesale only when the JSON has a gifts array; otherwise the
        // existing list is kept.
        if (rewards != null)
        {
            if (gifts == null)
                gifts = new List<CustomGift>();
            gifts.Clear();
            for (int i = 0; i < rewards.Count; i++)
            {
                Hashtable rewardTable = rewards[i] as Hashtable;
                CustomGift gift = new CustomGift();
                gift.FromJSON(rewardTable);
                gifts.Add(gift);
            }
        }
        string requiredLevelsStr = null;
        if (JSONHelper.TryGetString(table, "requiredLevels", ref requiredLevelsStr))
        {
            requiredLevels = requiredLevelsStr;
            requiredLevelList = new List<int>();
            CustomLevelProgression.BuildLevels(requiredLevelsStr, requiredLevelList);
        }
        JSONHelper.TryGetString(table, "displayPrefabOverride", ref displayPrefabOverride);
        JSONHelper.TryGetBool(table, "repeatPerLevel", ref repeatPerLevel);
    }
    public void ToJSON(Hashtable table)
    {
        table["purchaseID"] = purchaseID;
        table["requiredLevels"] = requiredLevels;
        table["repeatPerLevel"] = repeatPerLevel;
        ArrayList rewards = new ArrayList();
        // gifts must be non-null here.
        foreach (CustomGift gift in gifts)
        {
            Hashtable rewardTable = new Hashtable();
            gift.ToJSON(rewardTable);
            rewards.Add(rewardTable);
        }
        table["gifts"] = rewards;
        table["displayPrefabOverride"] = displayPrefabOverride;
    }
}
public class CustomPurchases : MonoBehaviour
{
    public List<CustomPurchase> purchaseList;
    /// <summary>
    /// Maps purchaseID to its position in purchaseList; it stays null until Awake runs.
    /// </summary>
    public Dictionary<string, int> m_purchaseIDToRewardIndex;

    void Awake()
    {
        BuildPurchaseInfo();
    }
    private void BuildPurchaseInfo()
    {
        m_purchaseIDToRewardIndex = new Dictionary<string, int>();
        for (int i = 0; i < purchaseList.Count; i++)
        {
            CustomPurchase r = purchaseList[i];
            string key = r.purchaseID;
            // Dictionary.Add throws on a duplicate key, so every purchaseID in the list must be
            // unique.
            m_purchaseIDToRewardIndex.Add(key, i);
            r.requiredLevelList = new List<int>();
            // Rebuilds the parsed list from the serialized requiredLevels string, because Unity
            // does not serialize the auto-property.
            CustomLevelProgression.BuildLevels(r.requiredLevels, r.requiredLevelList);
        }
    }
    void AssertValidIndex(int nRewardIndex)
    {
    }

    public bool CalcIsPurchaseUnlocked(int nReward, List<LevelProgress> progressList)
    {
        return true;
    }
	
	/// <summary>
	/// Scans the whole list and overwrites the result on each match, so it returns the last
	/// matching purchase in list order, or null when none match. CalcIsPurchaseUnlocked returns
	/// true for every index, so only the ID prefix filters.
	/// </summary>
	public CustomPurchase GetCurrentPurchase(List<LevelProgress> progressList, string purchaseIdPrefix)
	{
		CustomPurchase unlocked = null;
		for (int i = 0; i < purchaseList.Count; ++i)
		{
			if ( CalcIsPurchaseUnlocked ( i, progressList ) 
					&& purchaseList[ i ].purchaseID.StartsWith ( purchaseIdPrefix ) )
			{
				unlocked = purchaseList[i];
			}
		}
		
		return unlocked;
	}

    public int GetPurchaseIndex(string sRewardID)
    {
        int index = -1;
        // An unknown ID maps to -1, which GetPurchase turns into null.
        if (!m_purchaseIDToRewardIndex.TryGetValue(sRewardID, out index))
            index = -1;
        return index;
    }
    public CustomPurchase GetPurchase(string sRewardID)
    {
        int index = GetPurchaseIndex(sRewardID);
        if (index < 0)
            return null;
        return purchaseList[index];
    }

    public void ApplyPurchases(string sGiftCode)
    {
        // Works on the active event's own purchase list and progress, not on this component's
        // purchaseList. With no active event, nothing happens.
        GameEvent ev = GameEventManager.get.activeEvent;
        if (ev != null)
            foreach (var purchase in ev.m_CustomPurchases.purchaseList)
            {
                bool bContentPurchased = ev.m_Progress.purchasedContent.Contains(purchase.purchaseID);
                foreach (var gift in purchase.gifts)
                {
                    // Gift types that have a powerup inventory are credited straight to it; all
                    // others go through acceptGift.
                    var inventory = Game.Get.powerupInventory.getInv(gift.gift, false);
                    if (inventory == null)
                    {
                        if (bContentPurchased)
                            zFriendFlixUser.acceptGift(gift.gift, gift.quantity, true, "CustomPurchase");
                    }
                    else
                    {
                        if (bContentPurchased)
                        {
                            inventory.gifted(gift.quantity, sGiftCode);
                            inventory.ForceOrAddEnabled(gift.quantity);
                        }
                    }
                }
                // Removing the ID after granting means a non-repeating purchase is applied once. A
                // repeatPerLevel purchase stays listed and is granted again on each call.
                if (!purchase.repeatPerLevel)
                    ev.m_Progress.purchasedContent.Remove(purchase.purchaseID);
            }
    }

    public void FromJSON(Hashtable progressionTable)
    {
        ArrayList purchases = null;
        JSONHelper.TryGetArray(progressionTable, "purchaseList", ref purchases);
        // Each entry is matched by ID to an existing purchase and updated in place; entries
        // without an ID are skipped.
        for (int i = 0; i < purchases.Count; i++)
        {
            Hashtable purchaseTable = purchases[i] as Hashtable;
            string pID = null;
            JSONHelper.TryGetString(purchaseTable, "purchaseID", ref pID);
            if (pID == null)
                continue;
            int rewardIndex = -1;
            if (!m_purchaseIDToRewardIndex.TryGetValue(pID, out rewardIndex))
                rewardIndex = -1;
            CustomPurchase purchase = null;
            if (rewardIndex < 0)
                purchase = new CustomPurchase();
            else
            {
                AssertValidIndex(rewardIndex);
                purchase = purchaseList[rewardIndex];
            }
            purchase.FromJSON(purchaseTable);
        }
    }
    public void ToJSON(Hashtable table)
    {
        ArrayList purchases = new ArrayList();
        foreach (CustomPurchase purchase in purchaseList)
        {
            Hashtable d = new Hashtable();
            purchase.ToJSON(d);
            purchases.Add(d);
        }
        table["purchaseList"] = purchases;
    }
}
[Serializable]
public class CustomGift
{
    public zFriendFlixUser.GiftTypes gift;
    public int quantity;

    /// <summary>
    /// Returns false and leaves both fields untouched when the gift key is missing; otherwise the
    /// name is resolved to the enum through zFriendFlixUser.
    /// </summary>
    public bool FromJSON(Hashtable table)
    {
        string giftType = null;
        JSONHelper.TryGetString(table, "gift", ref giftType);
        if (giftType == null)
            return false;
        gift = zFriendFlixUser.instance.getGiftType(giftType);
        JSONHelper.TryGetInt(table, "quantity", ref quantity);
        return true;
    }
    public void ToJSON(Hashtable table)
    {
        // Writes the enum name in lowercase.
        table["gift"] = gift.ToString().ToLower();
        table["quantity"] = quantity;
    }
}
