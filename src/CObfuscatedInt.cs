/*
 * Holds an int only in XOR-masked form. The int constructor and the implicit conversion from int
 * mask the value, the conversion to int unmasks it, and + and - unmask, add or subtract, then mask
 * again.
 */
using UnityEngine;

// This code is simple obfuscation so casual users of CheatEngine cannot directly 
// read the coin total contained in this class.
public struct CObfuscatedInt
{
	public CObfuscatedInt( int nValue )
	{
		m_nObfuscatedInt = F(nValue);
	}

	public CObfuscatedInt( CObfuscatedInt oOther )
	{
		m_nObfuscatedInt = oOther.m_nObfuscatedInt;
	}

	public static CObfuscatedInt FromObfuscatedValue( int nObfucatedValue )
	{
		CObfuscatedInt o = default(CObfuscatedInt);
		// The argument is stored without passing through F, so it must already be masked.
		o.m_nObfuscatedInt = nObfucatedValue;
		return o;
	}

	public int GetObfuscatedIntValue()
	{
		return m_nObfuscatedInt;
	}

	int m_nObfuscatedInt;

	static int F( int nValue )
	{
		int nMask = -1282462574;
		// XOR is its own inverse, so this one function both masks and unmasks: F(F(x)) == x.
		return nValue ^ nMask;
	}

	public static implicit operator CObfuscatedInt( int nValue )
	{
		return new CObfuscatedInt(nValue);
	}

	public static implicit operator int( CObfuscatedInt oValue )
	{
		return F(oValue.m_nObfuscatedInt);
	}

	public static CObfuscatedInt operator +( CObfuscatedInt v1, int v2 )
	{
		return new CObfuscatedInt( ((int)v1) + v2 );
	}


	public static CObfuscatedInt operator -( CObfuscatedInt v1, int v2 )
	{
		return new CObfuscatedInt( ((int)v1) - v2 );
	}
}
