/*
 * Gift-request friend entry: holds the request, fills title and description labels, and keeps
 * fulfilled and inventory-full flags that each switch between two opposite UI groups.
 */
using UnityEngine;

public class UIFriendGift : UIFacebookFriend
{
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel buttonLabel;
	public GameObject giftHearts;
	public GameObject giftGate;

	public GameObject unfulfilledGroup;
	public GameObject fulfilledGroup;
	public GameObject playPuzzleGroup;

	public GameObject inventoryFullGroup;
	public GameObject inventoryNotFullGroup;

	[System.NonSerialized]
	public AppRequest		appRequest;

	bool					m_bFulfilled;

	bool					m_bInventoryFull;

	/// <summary>
	/// Runs the base friend setup first, then stores the request; a missing label is skipped rather
	/// than written.
	/// </summary>
	public void Setup(zUser user, AppRequest request, string sTitle, string sDesc)
	{
		Setup(user, zUser.data.FacebookIcon.ToString(), null, false, 0.0f);
		appRequest = request;

		if(titleLabel != null)
		{
			titleLabel.text = sTitle;
		}

		if(descriptionLabel != null)
		{
			descriptionLabel.text = sDesc;
		}
	}

	public bool IsFulfilled()
	{
		return m_bFulfilled;
	}

	public bool IsInventoryFull()
	{
		return m_bInventoryFull;
	}

	/// <summary>
	/// Stores the flag and shows exactly one of the two groups, e.g. true shows fulfilledGroup and
	/// hides unfulfilledGroup.
	/// </summary>
	public void SetFulfilled(bool b)
	{
		m_bFulfilled = b;
		UIGlobal.setActiveSafe(fulfilledGroup, b);
		UIGlobal.setActiveSafe(unfulfilledGroup, !b);
	}

	/// <summary>
	/// Same pattern as SetFulfilled, applied to the inventory groups.
	/// </summary>
	public void SetInventoryFull(bool b)
	{
		m_bInventoryFull = b;
		UIGlobal.setActiveSafe(inventoryFullGroup, b);
		UIGlobal.setActiveSafe(inventoryNotFullGroup, !b);
	}
}
