namespace Unity.IO.Compression
{
	/// <summary>
	/// Allowable operations for <see cref="T:System.IO.Compression.GZipStream" /> and <see cref="T:System.IO.Compression.DeflateStream" />.
	/// </summary>
	public enum CompressionMode
	{
		/// <summary>
		/// Decompresses the underlying stream.
		/// </summary>
		Decompress,
		/// <summary>
		/// Compresses the underlying stream.
		/// </summary>
		Compress,
	}
}
