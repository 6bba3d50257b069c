using UnityEngine;

/// <summary>
/// One entry of the debug menu: an action, a checkbox, an int slider or a float slider. The menu's
/// widgets (debugmenuaction, debugmenucheckbox, debugmenuintslider) read and change it, and a
/// change calls the delegate the entry was added with.
/// </summary>
public class DebugMenuItem
{
	public enum eItemType
	{
		Action,
		Bool,
		Int,
		Float
	}

	public readonly string m_Name;
	public readonly eItemType m_Type;

	public int MinIntValue;
	public int MaxIntValue;
	public float MinFloatValue;
	public float MaxFloatValue;

	// Kept in LocalSaveData across runs.
	public bool m_Persistent;
	public string m_Description;
	// The game reads the value at start, so a change shows after a restart.
	public bool m_RequiresRestart;

	private bool m_bValue;
	private int m_nValue;
	private float m_fValue;

	private DebugMenuDelegate<int> m_ActionDelegate;
	private DebugMenuDelegate<bool> m_BoolDelegate;
	private DebugMenuDelegate<float> m_FloatDelegate;

	public DebugMenuItem(string sName, eItemType eType)
	{
		m_Name = sName;
		m_Type = eType;
	}

	public void SetAction(DebugMenuDelegate<int> oDelegate)
	{
		m_ActionDelegate = oDelegate;
	}

	public void SetBool(bool bValue, DebugMenuDelegate<bool> oDelegate)
	{
		m_bValue = bValue;
		m_BoolDelegate = oDelegate;
	}

	public void SetFloat(float fValue, float fMin, float fMax, DebugMenuDelegate<float> oDelegate)
	{
		m_fValue = fValue;
		MinFloatValue = fMin;
		MaxFloatValue = fMax;
		m_FloatDelegate = oDelegate;
	}

	/// <summary>
	/// Runs the action; its delegate gets the item's int value (0 for plain actions).
	/// </summary>
	public void UpdateActionValue()
	{
		if (m_ActionDelegate != null)
		{
			m_ActionDelegate(m_nValue);
		}
	}

	public bool GetBool()
	{
		return m_bValue;
	}

	/// <summary>
	/// Sets the checkbox value; the delegate runs unless bSilent.
	/// </summary>
	public void UpdateBoolValue(bool bValue, bool bSilent)
	{
		m_bValue = bValue;
		if (m_Persistent)
		{
			LocalSaveData.setBool(DebugMenu.SAVE_PREFIX + m_Name, bValue);
			LocalSaveData.save();
		}
		if (m_RequiresRestart)
		{
			Debug.Log("DebugMenu: " + m_Name + " = " + bValue + " (takes effect after a restart)");
		}
		if (!bSilent && m_BoolDelegate != null)
		{
			m_BoolDelegate(bValue);
		}
	}

	public int GetInt()
	{
		return m_nValue;
	}

	/// <summary>
	/// Sets the value from a slider position between 0 and 1, rounded to whole steps between
	/// MinIntValue and MaxIntValue.
	/// </summary>
	public void UpdateIntValue(float fSlider)
	{
		m_nValue = MinIntValue + Mathf.RoundToInt(Mathf.Clamp01(fSlider) * (MaxIntValue - MinIntValue));
	}

	public float GetFloat()
	{
		return m_fValue;
	}
}
