using System;

/// <summary>
/// Message strings for a range of quantities (as set in resource data): the strings to pick from
/// when an amount lies between m_MinQuantity and m_MaxQuantity.
/// </summary>
[Serializable]
public class QuantityRangeStrings
{
	public int m_MinQuantity;
	public int m_MaxQuantity;
	public string[] m_Strings;
}
