// Stands in for the PreviewLabs PlayerPrefs plug-in (a file-backed replacement for Unity's
// PlayerPrefs), in the modified form the game used, which adds ExecuteAfterLoad. Only the members
// the game calls. The preferences live in one file, PlayerPrefs.txt, under
// Application.persistentDataPath; they are read on first use and written by Flush.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "PlayerPrefs.txt";

		private static Dictionary<string, object> ms_oPrefs = null;
		private static string ms_sLoadedPath = null;
		private static bool ms_bDirty = false;

		private static string filePath
		{
			get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
		}

		/// <summary>
		/// Runs the callback once the preference file has been read: reading happens on first use,
		/// so the callback runs right after it, within this call.
		/// </summary>
		public static void ExecuteAfterLoad(Action oCallback)
		{
			EnsureLoaded();
			if (oCallback != null)
			{
				oCallback();
			}
		}

		public static bool HasKey(string sKey)
		{
			EnsureLoaded();
			return ms_oPrefs.ContainsKey(sKey);
		}

		public static void DeleteKey(string sKey)
		{
			EnsureLoaded();
			if (ms_oPrefs.Remove(sKey))
			{
				ms_bDirty = true;
			}
		}

		public static string GetString(string sKey, string sDefault)
		{
			object oValue = Get(sKey);
			return oValue is string ? (string)oValue : sDefault;
		}

		public static void SetString(string sKey, string sValue)
		{
			Set(sKey, sValue ?? string.Empty);
		}

		public static int GetInt(string sKey, int nDefault)
		{
			object oValue = Get(sKey);
			return oValue is int ? (int)oValue : nDefault;
		}

		public static void SetInt(string sKey, int nValue)
		{
			Set(sKey, nValue);
		}

		public static bool GetBool(string sKey, bool bDefault)
		{
			object oValue = Get(sKey);
			return oValue is bool ? (bool)oValue : bDefault;
		}

		public static void SetBool(string sKey, bool bValue)
		{
			Set(sKey, bValue);
		}

		/// <summary>
		/// Writes the preferences to their file if anything changed since the last write.
		/// </summary>
		public static void Flush()
		{
			EnsureLoaded();
			if (!ms_bDirty)
			{
				return;
			}

			StringBuilder oText = new StringBuilder();
			foreach (KeyValuePair<string, object> kvp in ms_oPrefs)
			{
				string sType;
				string sValue;
				if (kvp.Value is int)
				{
					sType = "int";
					sValue = ((int)kvp.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (kvp.Value is bool)
				{
					sType = "bool";
					sValue = (bool)kvp.Value ? "true" : "false";
				}
				else
				{
					sType = "string";
					sValue = (string)kvp.Value;
				}
				oText.Append(Escape(kvp.Key)).Append('\t').Append(sType).Append('\t').Append(Escape(sValue)).Append('\n');
			}

			string sPath = ms_sLoadedPath;
			string sTemp = sPath + ".tmp";
			File.WriteAllText(sTemp, oText.ToString(), Encoding.UTF8);
			File.Move(sTemp, sPath, true);
			ms_bDirty = false;
		}

		private static object Get(string sKey)
		{
			EnsureLoaded();
			object oValue;
			ms_oPrefs.TryGetValue(sKey, out oValue);
			return oValue;
		}

		private static void Set(string sKey, object oValue)
		{
			EnsureLoaded();
			ms_oPrefs[sKey] = oValue;
			ms_bDirty = true;
		}

		// Reads the file on first use, and again when the data folder has been moved (the host or a
		// test points Application.persistentDataPath elsewhere): the preferences belong to that folder.
		private static void EnsureLoaded()
		{
			string sPath = filePath;
			if (ms_oPrefs != null && sPath == ms_sLoadedPath)
			{
				return;
			}

			ms_oPrefs = new Dictionary<string, object>();
			ms_sLoadedPath = sPath;
			ms_bDirty = false;
			if (!File.Exists(sPath))
			{
				return;
			}

			foreach (string sLine in File.ReadAllLines(sPath, Encoding.UTF8))
			{
				string[] aParts = sLine.Split('\t');
				if (aParts.Length != 3)
				{
					continue;
				}
				string sKey = Unescape(aParts[0]);
				string sValue = Unescape(aParts[2]);
				switch (aParts[1])
				{
					case "int":
						int nValue;
						if (int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
						{
							ms_oPrefs[sKey] = nValue;
						}
						break;
					case "bool":
						ms_oPrefs[sKey] = sValue == "true";
						break;
					default:
						ms_oPrefs[sKey] = sValue;
						break;
				}
			}
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder oOut = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					oOut.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					oOut.Append(c);
				}
			}
			return oOut.ToString();
		}
	}
}
