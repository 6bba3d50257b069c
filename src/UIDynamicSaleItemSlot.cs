using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One product of a sale popup: its product, price and labels; the buttons inside it act for it (their owner).
/// </summary>
public class UIDynamicSaleItemSlot : MonoBehaviour
{
	public List<UIDynamicSalePopup.DynamicLabel> m_DynamicLabels = new List<UIDynamicSalePopup.DynamicLabel>();
	public UILabel m_PriceLabel;
	public UILabel m_NameLabel;

	[System.NonSerialized]
	public IAPManager.zIAPProduct m_IAPProduct;

	public void Setup(string productId)
	{
		m_IAPProduct = IAPManager.instance != null ? IAPManager.instance.getIAPProduct(productId) : null;
		if (m_IAPProduct != null)
		{
			UIGlobal.setLabelTextSafe(m_PriceLabel, (m_IAPProduct.priceCents / 100f).ToString("0.00"));
			UIGlobal.setLabelTextSafe(m_NameLabel, m_IAPProduct.friendlyNameAN);
		}
		foreach (UIButtonZ button in GetComponentsInChildren<UIButtonZ>(true))
		{
			button.m_Owner = gameObject;
			button.m_ButtonLocation = productId;
		}
	}
}
