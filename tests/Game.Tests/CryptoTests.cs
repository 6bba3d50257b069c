/*
 * Checks the crypto helpers: the EncryptAndHash round trip, refusal of a tampered payload, and
 * SHA-256, MD5 and CRC-32 against known check values. Key and IV are fixed byte patterns, so every
 * run produces the same output.
 */
using System.Linq;
using System.Text;
using Xunit;

namespace GameTests
{
	public class CryptoTests
	{
		private static readonly byte[] Key = Enumerable.Range(0, ZAES256.KEY_LENGTH).Select(i => (byte)(i * 7 + 1)).ToArray();
		private static readonly byte[] IV = Enumerable.Range(0, ZAES256.IV_LENGTH).Select(i => (byte)(200 - i)).ToArray();
		private static readonly byte[] Text = Encoding.UTF8.GetBytes("The quick brown fox jumps over the lazy dog");

		[Fact]
		public void EncryptAndHashRoundTrips()
		{
			byte[] payload = ZCrypto.EncryptAndHash(Text, Key, IV);

			// The 43 bytes of text, rounded up to whole 16-byte AES blocks, come to 48.
			Assert.Equal(ZSHA256.HASH_LENGTH + 48, payload.Length);
			Assert.Equal(Text, ZCrypto.HashAndDecrypt(payload, Key, IV));
		}

		[Fact]
		public void TamperedPayloadIsRefused()
		{
			byte[] payload = ZCrypto.EncryptAndHash(Text, Key, IV);
			// Flipping a single bit makes the hash check fail, so HashAndDecrypt returns null.
			payload[ZSHA256.HASH_LENGTH] ^= 1;

			Assert.Null(ZCrypto.HashAndDecrypt(payload, Key, IV));
		}

		[Fact]
		public void Sha256MatchesKnownDigest()
		{
			byte[] buffer = Encoding.ASCII.GetBytes("xxabcyy");

			// The slice starting at offset 2 with length 3 is "abc", whose digest is the standard
			// SHA-256 test vector.
			Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hex(ZSHA256.ComputeHash(buffer, 2, 3)));
			Assert.Equal(Hex(System.Security.Cryptography.SHA256.HashData(buffer)), Hex(ZSHA256.ComputeHash(buffer)));
		}

		[Fact]
		public void Md5MatchesKnownDigest()
		{
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Encode.encode("abc"));
		}

		[Fact]
		public void Crc32MatchesCheckValue()
		{
			// The check value is larger than int.MaxValue, so an unchecked cast gives the signed
			// int that ComputeHash returns.
			Assert.Equal(unchecked((int)0xCBF43926), ZCRC32.ComputeHash(Encoding.ASCII.GetBytes("123456789")));
		}

		private static string Hex(byte[] bytes)
		{
			return string.Concat(bytes.Select(b => b.ToString("x2")));
		}
	}
}
