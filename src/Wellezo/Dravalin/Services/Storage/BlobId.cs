/*
 * Identifies a blob by its owning user's Pid and a blob name, with value equality so it can key
 * the multi-blob result dictionaries.
 */
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Storage
{
	public class BlobId
	{
		public BlobId(Pid userId, string blobName)
		{
			UserId = userId;
			BlobName = blobName;
		}

		public Pid UserId { get; private set; }

		public string BlobName { get; private set; }


		public override string ToString()
		{
			return string.Format("[BlobId: UserId={0}, BlobName={1}]", UserId, BlobName);
		}

		public override bool Equals(object obj)
		{
			var o = obj as BlobId;
			return o != null && o.UserId == UserId && o.BlobName == BlobName;
		}

		public override int GetHashCode()
		{
			// Both parts are rotated left by 2 bits and XORed: a hash of 1 becomes 4, and a high
			// bit pair wraps to the bottom, so 0x40000000 becomes 1.
			var hashCode = 0;
			hashCode ^= RotateBits(UserId.GetHashCode(), 2);
			hashCode ^= RotateBits(BlobName.GetHashCode(), 2);
			return hashCode;
		}

		private int RotateBits(int val, int count)
		{
			return (val << count) | (val >> (32 - count) & ((1 << count) - 1));
		}
	}
}
