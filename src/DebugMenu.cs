using System.Collections.Generic;

/// <summary>
/// The debug menu's entries, by path ("Surveys/Queue Survey"): code adds actions, checkboxes and
/// sliders, and reads their values with a default for entries never added. Adding an entry again
/// keeps its value and takes the new delegate.
/// </summary>
public static class DebugMenu
{
	public const string SAVE_PREFIX = "DebugMenu/";

	private static Dictionary<string, DebugMenuItem> ms_oItems = new Dictionary<string, DebugMenuItem>();

	private static DebugMenuItem GetItem(string sName)
	{
		DebugMenuItem oItem;
		ms_oItems.TryGetValue(sName, out oItem);
		return oItem;
	}

	public static void AddAction(string sName, DebugMenuDelegate<int> oDelegate)
	{
		GetOrAdd(sName, DebugMenuItem.eItemType.Action).SetAction(oDelegate);
	}

	/// <summary>
	/// A persistent checkbox keeps its value across runs; one that requires a restart only takes
	/// effect the next time the game starts.
	/// </summary>
	public static void AddBool(string sName, bool bDefault, DebugMenuDelegate<bool> oDelegate, bool bPersistent = false, string sDescription = null, bool bRequiresRestart = false)
	{
		bool bExisted = ms_oItems.ContainsKey(sName);
		DebugMenuItem oItem = GetOrAdd(sName, DebugMenuItem.eItemType.Bool);
		bool bValue = bExisted ? oItem.GetBool() : bDefault;
		if (!bExisted && bPersistent)
		{
			bValue = LocalSaveData.getBool(SAVE_PREFIX + sName, bDefault);
		}
		oItem.m_Persistent = bPersistent;
		oItem.m_Description = sDescription;
		oItem.m_RequiresRestart = bRequiresRestart;
		oItem.SetBool(bValue, oDelegate);
	}

	public static void AddFloat(string sName, float fDefault, float fMin, float fMax, DebugMenuDelegate<float> oDelegate)
	{
		bool bExisted = ms_oItems.ContainsKey(sName);
		DebugMenuItem oItem = GetOrAdd(sName, DebugMenuItem.eItemType.Float);
		oItem.SetFloat(bExisted ? oItem.GetFloat() : fDefault, fMin, fMax, oDelegate);
	}

	public static bool GetBool(string sName, bool bDefault)
	{
		DebugMenuItem oItem = GetItem(sName);
		return (oItem != null && oItem.m_Type == DebugMenuItem.eItemType.Bool) ? oItem.GetBool() : bDefault;
	}

	public static int GetInt(string sName, int nDefault)
	{
		DebugMenuItem oItem = GetItem(sName);
		return (oItem != null && oItem.m_Type == DebugMenuItem.eItemType.Int) ? oItem.GetInt() : nDefault;
	}

	public static float GetFloat(string sName, float fDefault)
	{
		DebugMenuItem oItem = GetItem(sName);
		return (oItem != null && oItem.m_Type == DebugMenuItem.eItemType.Float) ? oItem.GetFloat() : fDefault;
	}

	private static DebugMenuItem GetOrAdd(string sName, DebugMenuItem.eItemType eType)
	{
		DebugMenuItem oItem;
		if (!ms_oItems.TryGetValue(sName, out oItem) || oItem.m_Type != eType)
		{
			oItem = new DebugMenuItem(sName, eType);
			ms_oItems[sName] = oItem;
		}
		return oItem;
	}
}
