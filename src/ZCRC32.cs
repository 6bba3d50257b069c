/*
 * Computes a table-driven, bit-reflected CRC-32, filling the 256-entry table once in the static
 * constructor.
 */
using UnityEngine;

public static class ZCRC32
{
	// constants
	private const uint kCrcPoly = 0xEDB88320;
	private const uint kInitial = 0xFFFFFFFF;
	
	private static uint[] ms_aTable;

	static ZCRC32()
	{
		ms_aTable = new uint[256];
		for (uint i = 0; i < 256; i++)
		{
			uint uiEntry = i;
			for (int j = 0; j < 8; j++)
			{
				// The mask is all ones only when the low bit was 1, so only then is the polynomial
				// XORed in.
				uiEntry = (uiEntry >> 1) ^ (kCrcPoly & ~((uiEntry & 1) - 1));
			}
			
			ms_aTable[i] = uiEntry;
		}
	}
		
	public static int ComputeHash(byte[] aBuffer)
	{
		uint uiHash = kInitial;
		for (int i = 0; i < aBuffer.Length; i++)
		{
			uiHash = (uiHash >> 8) ^ ms_aTable[(byte)uiHash ^ aBuffer[i]];
		}
	
		return (int)(~uiHash); 
	}
}
