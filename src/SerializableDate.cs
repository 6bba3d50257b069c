/*
 * Stores a date as text in the shared format and parses it on the first read of m_Date, keeping
 * the result.
 */
using UnityEngine;
using System;
using System.Globalization;

[System.Serializable]
public class SerializableDate
{
    public string m_Text;

    /// <summary>
    /// Parsed with the invariant culture on a 12-hour clock with AM or PM; text in any other shape
    /// makes ParseExact throw.
    /// </summary>
    public static string format = "MM/dd/yyyy hh:mm tt";

    static public DateTime GetDate(string text)
    {
        return DateTime.ParseExact(text, format, CultureInfo.InvariantCulture);
    }

    DateTime? m_Cache;
    public DateTime m_Date
    {
        get
        {
            // The cache is filled only once, so changing m_Text afterwards does not change m_Date.
            if (!m_Cache.HasValue)
                m_Cache = GetDate(m_Text);
            return m_Cache.Value;
        }
    }
}
