/*
 * Unity component that holds one outfit name string for a shop slot.
 */
using UnityEngine;

public class ChefShopSlot : MonoBehaviour
{
	public string m_ChefShopOutfit;
}
