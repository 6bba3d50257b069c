using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One request a friend sent the player (a gift, a call for help, an offer of help), read from the
/// Graph dictionary ZFacebook gives or from a Parse message. Its data holds "isrequest" and one
/// gift key (the one zFriendFlixUser.getKeyForGiftType gives) with its quantity; for BeatPuzzle the
/// quantity is the 1-based level.
/// </summary>
public class AppRequest
{
	public string m_ID;
	public string m_FromID;
	public string m_FromName;
	public zUser m_From;
	public string m_Message;
	public string m_ObjectID;
	public string m_GiftKey;
	public int m_Quantity;
	public bool m_IsRequest;
	public DateTime m_Created;
	public Dictionary<string, object> m_Data = new Dictionary<string, object>();

	public AppRequest(Dictionary<string, object> oRequest, zUser oFrom)
	{
		m_From = oFrom;
		m_ID = GetString(oRequest, "id");
		m_Message = GetString(oRequest, "message");

		object oValue;
		Dictionary<string, object> oSender = oRequest.TryGetValue("from", out oValue) ? oValue as Dictionary<string, object> : null;
		if (oSender != null)
		{
			m_FromID = GetString(oSender, "id");
			m_FromName = GetString(oSender, "name");
		}
		else
		{
			m_FromID = GetString(oRequest, "from");
			m_FromName = GetString(oRequest, "name");
		}

		Dictionary<string, object> oObject = oRequest.TryGetValue("object", out oValue) ? oValue as Dictionary<string, object> : null;
		if (oObject != null)
		{
			m_ObjectID = GetString(oObject, "id");
		}

		if (!DateTime.TryParseExact(GetString(oRequest, "created_time"), FBUtil.GetDateFormat(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out m_Created))
		{
			m_Created = DateTime.UtcNow;
		}

		// The data is JSON text from Facebook and a table from a Parse message.
		oRequest.TryGetValue("data", out oValue);
		Hashtable oData = oValue as Hashtable;
		if (oData == null && oValue is string)
		{
			oData = ZMiniJSON.Decode((string)oValue, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
		}
		if (oData == null && oValue is Dictionary<string, object>)
		{
			oData = new Hashtable((Dictionary<string, object>)oValue);
		}
		if (oData != null)
		{
			foreach (DictionaryEntry oEntry in oData)
			{
				string sKey = oEntry.Key.ToString();
				m_Data[sKey] = oEntry.Value;
				if (sKey == "isrequest")
				{
					m_IsRequest = oEntry.Value is bool && (bool)oEntry.Value;
				}
				else if (m_GiftKey == null && (oEntry.Value is double || oEntry.Value is int || oEntry.Value is long))
				{
					m_GiftKey = sKey;
					m_Quantity = Convert.ToInt32(oEntry.Value);
				}
			}
		}
	}

	private static string GetString(Dictionary<string, object> oTable, string sKey)
	{
		object oValue;
		return oTable.TryGetValue(sKey, out oValue) && oValue != null ? oValue.ToString() : null;
	}
}
