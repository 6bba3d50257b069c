using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One user's key-value data as one store holds it (the local copy or the server copy). Every value
/// is kept as text: numbers and flags in invariant form, lists as JSON arrays, so the data writes out
/// as one flat JSON object and the save-merge hooks can read any key with getString.
/// </summary>
public class ZUserData
{
	Dictionary<string, string> m_Values = new Dictionary<string, string>();

	public ZUserData()
	{
	}

	public ZUserData(ZUserData oOther)
	{
		m_Values = new Dictionary<string, string>(oOther.m_Values);
	}

	public IEnumerable<string> keys
	{
		get { return m_Values.Keys; }
	}

	public int count
	{
		get { return m_Values.Count; }
	}

	public bool hasKey(string sKey)
	{
		return m_Values.ContainsKey(sKey);
	}

	public string getString(string sKey, string sDefault)
	{
		string sValue;
		return m_Values.TryGetValue(sKey, out sValue) ? sValue : sDefault;
	}

	public void setString(string sKey, string sValue)
	{
		// A null value removes the key, so a later read gets the caller's default again.
		if (sValue == null)
		{
			m_Values.Remove(sKey);
		}
		else
		{
			m_Values[sKey] = sValue;
		}
	}

	public void deleteKey(string sKey)
	{
		m_Values.Remove(sKey);
	}

	public void clear()
	{
		m_Values.Clear();
	}

	public string ToJSON()
	{
		Hashtable oTable = new Hashtable();
		foreach (KeyValuePair<string, string> kv in m_Values)
		{
			oTable[kv.Key] = kv.Value;
		}
		return ZMiniJSON.Encode(oTable, false);
	}

	/// <summary>
	/// Replaces the contents with the object in sJSON; values that are not text are stored as their
	/// JSON text. Returns false, leaving the data empty, when sJSON is no JSON object.
	/// </summary>
	public bool FromJSON(string sJSON)
	{
		m_Values.Clear();
		if (string.IsNullOrEmpty(sJSON))
		{
			return false;
		}
		Hashtable oTable = ZMiniJSON.Decode(sJSON, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
		if (oTable == null)
		{
			return false;
		}
		foreach (DictionaryEntry e in oTable)
		{
			if (e.Value == null)
			{
				continue;
			}
			string sValue = e.Value as string;
			m_Values[(string)e.Key] = sValue ?? ZMiniJSON.Encode(e.Value, false);
		}
		return true;
	}
}
