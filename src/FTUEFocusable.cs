using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something an FTUE step can leave lit while the rest of the scene is dimmed. It is lit when one
/// of its m_Types is among the event's undimmed types; FTUEDimEnd lights everything again.
/// </summary>
public abstract class FTUEFocusable : MonoBehaviour
{
	public enum FTUEDimType
	{
		Customer,
		FirstCustomer,
		SecondCustomer,
		Chef,
		Board,
		HUD
	}

	public List<FTUEDimType> m_Types = new List<FTUEDimType>();

	// Dimmed: a dim is up and this is not among its lit types. Focused: a dim is up and this is lit.
	public bool isDimmed { get; private set; }
	public bool isFocused { get; private set; }

	ZEventBank m_EventBank;

	protected virtual void OnEnable()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<FTUEDimEvent>(OnFTUEDimEvent),
			ZEventBank.Listener<FTUEDimEnd>(OnFTUEDimEnd));
	}

	protected virtual void OnDisable()
	{
		m_EventBank.RemoveAll();
		Set(false, false, false);
	}

	public void OnFTUEDimEvent(FTUEDimEvent e)
	{
		bool bLit = false;
		if (e.m_UndimmedTypes != null && m_Types != null)
		{
			foreach (FTUEDimType type in m_Types)
			{
				if (e.m_UndimmedTypes.Contains(type))
				{
					bLit = true;
					break;
				}
			}
		}
		Set(!bLit, bLit, e.m_Animate);
	}

	void OnFTUEDimEnd(FTUEDimEnd e)
	{
		Set(false, false, true);
	}

	void Set(bool bDimmed, bool bFocused, bool bAnimate)
	{
		if (bDimmed != isDimmed || bFocused != isFocused)
		{
			isDimmed = bDimmed;
			isFocused = bFocused;
			Refresh(bAnimate);
		}
	}

	protected abstract void Refresh(bool bAnimate);
}
