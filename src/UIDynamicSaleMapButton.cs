/*
 * Hands the sale to the attached timer, if one is set, so it can count down.
 */
using UnityEngine;
using static DynamicSaleSystem;

public class UIDynamicSaleMapButton : MonoBehaviour
{
	public GameObject m_Button;
	public UIDynamicSaleTimer m_Timer;

	public void Setup(Sale oSale)
	{
		if( m_Timer != null )
		{
			m_Timer.Setup(oSale);
		}
	}
}
