using UnityEngine;

/// <summary>
/// The map's alternative look: a live event names a style set, and assets with an alternative in
/// that set ("AltMap/<set>/<path>") are loaded from there. No set means the main map's look.
/// </summary>
public class AltMapStyle
{
	private const string ALT_MAP_ROOT = "AltMap/";

	private static AltMapStyle ms_Instance;

	public static AltMapStyle instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new AltMapStyle();
			}
			return ms_Instance;
		}
	}

	public string styleSet { get; private set; }

	public void SetStyleSet(string sStyleSet)
	{
		styleSet = string.IsNullOrEmpty(sStyleSet) ? null : sStyleSet;
	}

	/// <summary>
	/// The path of the asset in the active style set, or null when no set is active.
	/// </summary>
	public static string GetAltMapPath(string sDefaultPath)
	{
		string sSet = instance.styleSet;
		if (string.IsNullOrEmpty(sSet))
		{
			return null;
		}
		return ALT_MAP_ROOT + sSet + "/" + sDefaultPath;
	}
}
