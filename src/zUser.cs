using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A person the game knows: the player (zCurrentUser), a Facebook friend or a local friend that
/// stands in a cutscene. Each value lives in the local copy, the server copy or both, as the
/// UserDataStore flags say; reads with both flags prefer the local copy. Local copies are kept with
/// LocalSaveData; only the player's server copy goes to the Parse back end.
/// </summary>
public class zUser
{
	public enum data
	{
		FacebookId,
		FacebookIcon,
		FirstName,
		LastName,
		Email,
	}

	public const string LOCAL_SAVE_KEY_PREFIX = "zUser_";

	protected ZUserData m_LocalData = new ZUserData();
	protected ZUserData m_ServerData = new ZUserData();

	public zUser(string sLocalID)
	{
		localID = sLocalID;
		m_LocalData.FromJSON(LocalSaveData.getString(LOCAL_SAVE_KEY_PREFIX + localID, string.Empty));
	}

	public string localID { get; private set; }

	public ZUserData localData
	{
		get { return m_LocalData; }
	}

	public ZUserData serverData
	{
		get { return m_ServerData; }
	}

	/// <summary>
	/// Connected means linked to a Facebook account.
	/// </summary>
	public bool isConnected
	{
		get { return !string.IsNullOrEmpty(getString(data.FacebookId)); }
	}

	public static int getInt(object oValue)
	{
		if (oValue is string)
		{
			return (int)double.Parse((string)oValue, CultureInfo.InvariantCulture);
		}
		return Convert.ToInt32(oValue, CultureInfo.InvariantCulture);
	}

	#region Text

	public bool hasKey(string sKey, UserDataStore eStore)
	{
		return ((eStore & UserDataStore.Local) != 0 && m_LocalData.hasKey(sKey))
			|| ((eStore & UserDataStore.Server) != 0 && m_ServerData.hasKey(sKey));
	}

	public string getString(string sKey, string sDefault, UserDataStore eStore)
	{
		if ((eStore & UserDataStore.Local) != 0 && m_LocalData.hasKey(sKey))
		{
			return m_LocalData.getString(sKey, sDefault);
		}
		if ((eStore & UserDataStore.Server) != 0 && m_ServerData.hasKey(sKey))
		{
			return m_ServerData.getString(sKey, sDefault);
		}
		return sDefault;
	}

	public string getString(data eKey)
	{
		return getString(eKey.ToString(), string.Empty, UserDataStore.LocalAndServer);
	}

	public string getString(data eKey, string sDefault, UserDataStore eStore)
	{
		return getString(eKey.ToString(), sDefault, eStore);
	}

	public void setString(string sKey, string sValue, UserDataStore eStore)
	{
		if ((eStore & UserDataStore.Local) != 0)
		{
			m_LocalData.setString(sKey, sValue);
		}
		if ((eStore & UserDataStore.Server) != 0)
		{
			m_ServerData.setString(sKey, sValue);
		}
	}

	public void setString(data eKey, string sValue, UserDataStore eStore)
	{
		setString(eKey.ToString(), sValue, eStore);
	}

	public void deleteKey(string sKey, UserDataStore eStore)
	{
		setString(sKey, null, eStore);
	}

	#endregion

	#region Numbers and flags

	public int getInt(string sKey, int nDefault, UserDataStore eStore)
	{
		int nValue;
		return int.TryParse(getString(sKey, null, eStore), NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue) ? nValue : nDefault;
	}

	public void setInt(string sKey, int nValue, UserDataStore eStore)
	{
		setString(sKey, nValue.ToString(CultureInfo.InvariantCulture), eStore);
	}

	public float getFloat(string sKey, float fDefault, UserDataStore eStore)
	{
		float fValue;
		return float.TryParse(getString(sKey, null, eStore), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : fDefault;
	}

	public void setFloat(string sKey, float fValue, UserDataStore eStore)
	{
		setString(sKey, fValue.ToString("R", CultureInfo.InvariantCulture), eStore);
	}

	public bool getBool(string sKey, bool bDefault, UserDataStore eStore)
	{
		bool bValue;
		return bool.TryParse(getString(sKey, null, eStore), out bValue) ? bValue : bDefault;
	}

	public void setBool(string sKey, bool bValue, UserDataStore eStore)
	{
		setString(sKey, bValue ? "true" : "false", eStore);
	}

	#endregion

	#region Lists

	/// <summary>
	/// Null when the key is absent, so callers can tell "never stored" from an empty list.
	/// </summary>
	public List<int> getListInt(string sKey, UserDataStore eStore)
	{
		ArrayList oArray = getArray(sKey, eStore);
		if (oArray == null)
		{
			return null;
		}
		List<int> oList = new List<int>(oArray.Count);
		foreach (object o in oArray)
		{
			oList.Add(getInt(o));
		}
		return oList;
	}

	public void setListInt(string sKey, List<int> oList, UserDataStore eStore)
	{
		setString(sKey, oList == null ? null : ZMiniJSON.Encode(new ArrayList(oList), false), eStore);
	}

	public List<string> getListString(string sKey, UserDataStore eStore)
	{
		ArrayList oArray = getArray(sKey, eStore);
		if (oArray == null)
		{
			return null;
		}
		List<string> oList = new List<string>(oArray.Count);
		foreach (object o in oArray)
		{
			oList.Add(o == null ? null : Convert.ToString(o, CultureInfo.InvariantCulture));
		}
		return oList;
	}

	public void setListString(string sKey, List<string> oList, UserDataStore eStore)
	{
		setString(sKey, oList == null ? null : ZMiniJSON.Encode(new ArrayList(oList), false), eStore);
	}

	ArrayList getArray(string sKey, UserDataStore eStore)
	{
		string sJSON = getString(sKey, null, eStore);
		if (string.IsNullOrEmpty(sJSON))
		{
			return null;
		}
		return ZMiniJSON.Decode(sJSON, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
	}

	#endregion

	#region Saving

	/// <summary>
	/// Local writes the local copy with LocalSaveData. Only the player has a server copy of its own;
	/// zCurrentUser sends it.
	/// </summary>
	public virtual void save(UserDataStore eStore)
	{
		if ((eStore & UserDataStore.Local) != 0)
		{
			LocalSaveData.setString(LOCAL_SAVE_KEY_PREFIX + localID, m_LocalData.ToJSON());
			LocalSaveData.save();
		}
	}

	/// <summary>
	/// No image data is kept in this build (art is not written): saving the icon records that the
	/// user's icon for sKey has been made, naming the file it would be kept in.
	/// </summary>
	public void saveIcon(string sKey)
	{
		setString(sKey, localID + "_" + sKey + ".png", UserDataStore.Local);
		save(UserDataStore.Local);
	}

	#endregion
}
