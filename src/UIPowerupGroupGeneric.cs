/*
 * Holds two scene references, a ToggleForType and a UILabel, with no logic.
 */
using UnityEngine;

public class UIPowerupGroupGeneric : MonoBehaviour
{
	public ToggleForType	m_ToggleForGiftType;
	public UILabel			m_GiftQuantityLabel;
}
