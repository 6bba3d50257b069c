using UnityEngine;

// The game's plain log, written through the engine's log.
public static class Log
{
	public static void Error(string sMessage)
	{
		Debug.LogError(sMessage);
	}
}
