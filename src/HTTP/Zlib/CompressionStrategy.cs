namespace HTTP.Zlib
{
	/// <summary>
	/// An enum for the CompressionStrategy
	/// </summary>
	public enum CompressionStrategy
	{
		/// <summary>
		/// The DEFAULT strategy is probably ok for most
		/// compression tasks.
		/// </summary>

		DEFAULT = 0,
		/// <summary>
		/// This strategy will only allow longer string repetitions. It
		/// is useful for random text data, with a low probability of
		/// long matches. FILTERED also forces more Huffman coding and less string matching.
		/// </summary>

		FILTERED = 1,

		/// <summary>
		/// The HUFFMAN_ONLY strategy also forces more Huffman coding and less string matching.
		/// </summary>
		HUFFMAN_ONLY = 2,
	}
}
