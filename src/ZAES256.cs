/*
 * Encrypts and decrypts byte buffers with RijndaelManaged under a key and IV fixed at
 * construction. Each transform is created on first use and reused afterwards. Every call handles
 * its input as one complete message through TransformFinalBlock.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

public class ZAES256 
{
	// constants
	public const int KEY_LENGTH = 32;
	public const int IV_LENGTH = 16;

	// member vars
	private byte[] m_aKey;
	private byte[] m_aIV;
	
	private ICryptoTransform m_oEncryptor = null;
	private ICryptoTransform m_oDecryptor = null;
	
	public ZAES256(byte[] aKey, byte[] aIV)
	{
		m_aKey = aKey;
		m_aIV = aIV;
	}
	
	// interface 
	
	public byte[] Encrypt(byte[] aBuffer)
	{
		byte[] aEncryptedData = Encrypt(aBuffer, 0, aBuffer.Length);
		return aEncryptedData;		
	}
	
	public byte[] Encrypt(byte[] aBuffer, int nOffset, int nSize)
	{
		// Created lazily, so an instance used only for decryption never builds an encryptor.
		if (m_oEncryptor == null)
		{
			RijndaelManaged oRijndaelManaged = new RijndaelManaged();		
			m_oEncryptor = oRijndaelManaged.CreateEncryptor(m_aKey, m_aIV);   
		}
	
		byte[] aEncryptedData = m_oEncryptor.TransformFinalBlock(aBuffer, nOffset, nSize);
		
		return aEncryptedData;
	}
		
	public byte[] Decrypt(byte[] aBuffer)
	{
		byte[] aDecryptedData = Decrypt(aBuffer, 0, aBuffer.Length);
        return aDecryptedData;
    }
	
	public byte[] Decrypt(byte[] aBuffer, int nOffset, int nSize)
	{
		if (m_oDecryptor == null)
		{
			RijndaelManaged oRijndaelManaged = new RijndaelManaged();		
			m_oDecryptor = oRijndaelManaged.CreateDecryptor(m_aKey, m_aIV);
		}

		// Stays null if TransformFinalBlock throws, for example on a wrong key or bad padding, so
		// callers get null rather than an exception.
		byte[] aDecryptedData = null;
		try
		{
			aDecryptedData = m_oDecryptor.TransformFinalBlock(aBuffer, nOffset, nSize);
		}
		catch (Exception)
		{
		}
		
		return aDecryptedData;
	}
}
