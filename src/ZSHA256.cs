/*
 * Computes SHA-256 digests of a whole buffer or a slice through one shared hasher. HASH_LENGTH is
 * the 32-byte digest size that ZCrypto splits payloads by.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class ZSHA256
{
	// member vars
	private static HashAlgorithm ms_oHasher = HashAlgorithm.Create("SHA-256");
	
	// interface

	// constants
	public const int HASH_LENGTH = 32;

	public static byte[] ComputeHash(byte[] aBuffer)
	{
		return ms_oHasher.ComputeHash(aBuffer);
	}
	
	public static byte[] ComputeHash(byte[] aBuffer, int nOffset, int nSize)
	{
		return ms_oHasher.ComputeHash(aBuffer, nOffset, nSize);
	}
}
