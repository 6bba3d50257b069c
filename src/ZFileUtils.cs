using System.IO;
using UnityEngine;

/// <summary>
/// File helpers that log instead of throwing, for files the game can do without.
/// </summary>
public static class ZFileUtils
{
	/// <summary>
	/// Deletes the file if it is there; returns whether none is left.
	/// </summary>
	public static bool DeleteFile(string sPath)
	{
		try
		{
			if (File.Exists(sPath))
			{
				File.Delete(sPath);
			}
			return true;
		}
		catch (IOException e)
		{
			Debug.LogWarning("ZFileUtils: could not delete " + sPath + ": " + e.Message);
		}
		catch (System.UnauthorizedAccessException e)
		{
			Debug.LogWarning("ZFileUtils: could not delete " + sPath + ": " + e.Message);
		}
		return false;
	}
}
