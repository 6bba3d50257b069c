/*
 * Shows heart and coin reward amounts on a popup, each with a leading plus sign.
 */
using UnityEngine;

public class ChefShopHelpPopup : MonoBehaviour 
{
	public UILabel m_HeartsLabel;
	public UILabel m_CoinsLabel;

	public void  Setup ( int nNumHearts,int nNumCoins  )
	{
		if(m_HeartsLabel!=null)
		{
			m_HeartsLabel.text = "+"+nNumHearts;
			m_CoinsLabel.text = "+"+nNumCoins;
		}
	}
}
