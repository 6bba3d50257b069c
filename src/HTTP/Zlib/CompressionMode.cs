namespace HTTP.Zlib
{
	/// <summary>
	/// An enum for the CompressionMode
	/// </summary>
	public enum CompressionMode
	{
		/// <summary>
		/// Compress
		/// </summary>
		Compress,
		/// <summary>
		/// Decompress
		/// </summary>
		Decompress
	}
}
