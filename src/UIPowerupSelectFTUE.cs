/*
 * Shows a powerup's localized select-screen text in a label, skipping null inventories.
 */
using UnityEngine;

public class UIPowerupSelectFTUE : MonoBehaviour
{
	public UILabel m_Label;

	public void SetPowerup(PowerupInventoryEvent.Inventory inv)
	{
		if (inv == null)
			return;
		string text = inv.getPowerup.m_PresSelectFTUEText;
		// Missing or empty text leaves the label's current text unchanged.
		if (!string.IsNullOrEmpty(text))
		{	UIGlobal.setLabelTextSafe(m_Label, Localization.Get(text));	}
	}
}
