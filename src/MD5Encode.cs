/*
 * Hashes a string's UTF-8 bytes, or raw bytes, with MD5 and returns the digest as lowercase
 * hexadecimal text.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public static class MD5Encode {

	public static string encode(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);		
		return encode(bytes);

	}
    
	public static string encode(byte[] bytesToEncrypt)
	{         
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytesToEncrypt);
     
	    string hashString = "";
	    for (int i = 0; i < hashBytes.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and 16 digest bytes
			// yield 32 characters.
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
     
	    return hashString.PadLeft(32, '0');
	}

} // MD5Encode
