using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's Parse user: its fields as last read from the back end, with the changes made since
/// applied on top. Increment changes a number at once here and is sent as Parse's Increment
/// operation, so the back end adds to whatever it holds rather than overwriting it.
/// </summary>
public class ZParseUser
{
	Hashtable m_Fields = new Hashtable();
	Dictionary<string, int> m_PendingIncrements = new Dictionary<string, int>();
	Hashtable m_PendingSets = new Hashtable();

	public ZParseUser(Hashtable oFields)
	{
		Refresh(oFields);
	}

	public string ObjectId
	{
		get { return m_Fields["objectId"] as string; }
	}

	public string SessionToken
	{
		get { return m_Fields["sessionToken"] as string; }
	}

	public bool HasChanges
	{
		get { return m_PendingIncrements.Count > 0 || m_PendingSets.Count > 0; }
	}

	/// <summary>
	/// Takes the back end's fields; changes not yet sent stay applied on top of them.
	/// </summary>
	public void Refresh(Hashtable oFields)
	{
		string sToken = SessionToken;
		m_Fields = oFields != null ? new Hashtable(oFields) : new Hashtable();
		if (!m_Fields.ContainsKey("sessionToken") && sToken != null)
		{
			m_Fields["sessionToken"] = sToken;
		}
		foreach (DictionaryEntry e in m_PendingSets)
		{
			m_Fields[e.Key] = e.Value;
		}
		foreach (KeyValuePair<string, int> kv in m_PendingIncrements)
		{
			int nValue;
			TryGetInt(kv.Key, out nValue);
			m_Fields[kv.Key] = (double)(nValue + kv.Value);
		}
	}

	public bool TryGetInt(string sKey, out int nValue)
	{
		nValue = 0;
		object oValue = m_Fields[sKey];
		if (oValue == null || oValue is string || oValue is bool || oValue is Hashtable || oValue is ArrayList)
		{
			return false;
		}
		nValue = zUser.getInt(oValue);
		return true;
	}

	public bool TryGetString(string sKey, out string sValue)
	{
		sValue = m_Fields[sKey] as string;
		return sValue != null;
	}

	public void Set(string sKey, object oValue)
	{
		m_Fields[sKey] = oValue;
		m_PendingSets[sKey] = oValue;
	}

	public void Increment(string sKey, int nAmount)
	{
		int nValue;
		TryGetInt(sKey, out nValue);
		m_Fields[sKey] = (double)(nValue + nAmount);
		int nPending;
		m_PendingIncrements.TryGetValue(sKey, out nPending);
		m_PendingIncrements[sKey] = nPending + nAmount;
	}

	/// <summary>
	/// Sends the changes made so far. They are dropped from the pending set only when the back end
	/// took them, so a failed save sends them again next time (unless a Revert cancelled them).
	/// </summary>
	public ZParseOperation SaveAsync()
	{
		Dictionary<string, int> oSentIncrements = new Dictionary<string, int>(m_PendingIncrements);
		Hashtable oSentSets = new Hashtable(m_PendingSets);

		ZParseOperation oOperation = new ZParseOperation();
		oOperation.Method = "PUT";
		oOperation.PartialURL = "users/" + ObjectId;
		foreach (DictionaryEntry e in oSentSets)
		{
			oOperation.AddParam((string)e.Key, e.Value);
		}
		foreach (KeyValuePair<string, int> kv in oSentIncrements)
		{
			Hashtable oOp = new Hashtable();
			oOp["__op"] = "Increment";
			oOp["amount"] = kv.Value;
			oOperation.AddParam(kv.Key, oOp);
		}
		oOperation.Callbacks += delegate (ZParseOperation oOp)
		{
			if (oOp.Error != null)
			{
				return;
			}
			foreach (KeyValuePair<string, int> kv in oSentIncrements)
			{
				int nNow;
				m_PendingIncrements.TryGetValue(kv.Key, out nNow);
				int nLeft = nNow - kv.Value;
				if (nLeft == 0)
				{
					m_PendingIncrements.Remove(kv.Key);
				}
				else
				{
					m_PendingIncrements[kv.Key] = nLeft;
				}
			}
			foreach (DictionaryEntry e in oSentSets)
			{
				if (Equals(m_PendingSets[e.Key], e.Value))
				{
					m_PendingSets.Remove(e.Key);
				}
			}
			// The reply carries the new values of incremented fields.
			Hashtable oReply = oOp.ResultTable;
			if (oReply != null)
			{
				foreach (KeyValuePair<string, int> kv in oSentIncrements)
				{
					if (oReply.ContainsKey(kv.Key))
					{
						int nServer = zUser.getInt(oReply[kv.Key]);
						int nPending;
						m_PendingIncrements.TryGetValue(kv.Key, out nPending);
						m_Fields[kv.Key] = (double)(nServer + nPending);
					}
				}
			}
		};
		ZParse.AddOperation(oOperation);
		oOperation.Start();
		return oOperation;
	}
}
