using UnityEngine;

/// <summary>
/// Shows one reward: the gift type's list display prefab (GiftDisplayRes) built under this object and set
/// to the quantity; bShowQuantity false hides the quantity label.
/// </summary>
public class UIRewardConnector : MonoBehaviour
{
	private GameObject m_Display;

	public void Setup(zFriendFlixUser.GiftTypes type, int quantity, bool bShowQuantity)
	{
		if (m_Display != null)
		{
			Destroy(m_Display);
		}
		m_Display = BuildDisplay(transform, type, quantity, bShowQuantity);
	}

	public static GameObject BuildDisplay(Transform parent, zFriendFlixUser.GiftTypes type, int quantity, bool bShowQuantity)
	{
		// Without the gift display data there is nothing to show (GetGiftInfo would throw).
		if (GiftDisplayRes.instance == null)
		{
			GiftDisplayRes.LoadInstance("GiftDisplay/GiftDisplayRes", true);
		}
		if (GiftDisplayRes.instance == null)
		{
			return null;
		}
		GiftDisplayRes.GiftInfo info = GiftDisplayRes.GetGiftInfo(type);
		if (info == null || string.IsNullOrEmpty(info.m_ListDisplayPrefab))
		{
			return null;
		}
		GameObject prefab = Prefabber.LoadGameObject(info.m_ListDisplayPrefab);
		if (prefab == null)
		{
			return null;
		}
		GameObject display = NGUITools.AddChild(parent.gameObject, prefab);
		UIPurchaseContentsListItem item = display.GetComponentInChildren<UIPurchaseContentsListItem>(true);
		if (item != null)
		{
			item.Setup(quantity);
			if (!bShowQuantity)
			{
				UIGlobal.setActiveSafe(item.m_Label, false);
			}
		}
		return display;
	}
}
