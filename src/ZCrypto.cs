/*
 * Packs data as its SHA-256 digest followed by the AES ciphertext. Unpacking checks that digest
 * against the ciphertext before decrypting. Both directions build a fresh ZAES256 per call, and
 * unpacking returns null on any failed check.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class ZCrypto
{
	public static byte[] EncryptAndHash(byte[] aBuffer, byte[] aKey, byte[] aIV)
	{
		ZAES256 oAES256 = new ZAES256(aKey, aIV);
		
		byte[] aAES256 = oAES256.Encrypt(aBuffer);
		byte[] aSHA256 = ZSHA256.ComputeHash(aAES256);
		
		byte[] aPayload = new byte[aSHA256.Length + aAES256.Length];
		
		System.Array.Copy(aSHA256, aPayload, aSHA256.Length);
		System.Array.Copy(aAES256, 0, aPayload, aSHA256.Length, aAES256.Length);
		
		return aPayload;
	}
	
	public static byte[] HashAndDecrypt(byte[] aBuffer, byte[] aKey, byte[] aIV)
	{
		// Needs at least 48 bytes: the 32-byte digest plus one or more 16-byte cipher blocks.
		if (aBuffer.Length < ZSHA256.HASH_LENGTH + ZAES256.IV_LENGTH)
		{
			return null;
        }

        byte[] aSHA256 = ZSHA256.ComputeHash(aBuffer, ZSHA256.HASH_LENGTH, aBuffer.Length - ZSHA256.HASH_LENGTH);
		for (int i = 0; i < aSHA256.Length; ++i)
		{
			// Any differing digest byte rejects the whole buffer before decryption is tried.
			if (aSHA256[i] != aBuffer[i])
			{
				return null;
			}
		}
		
		ZAES256 oAES256 = new ZAES256(aKey, aIV); 
		
		byte[] aDecryptedData = oAES256.Decrypt(aBuffer, ZSHA256.HASH_LENGTH, aBuffer.Length - ZSHA256.HASH_LENGTH);
		
		return aDecryptedData;		
	}
}
