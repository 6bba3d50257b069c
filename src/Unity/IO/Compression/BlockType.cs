/*
 * Lists the three deflate block kinds: uncompressed, static, dynamic.
 */
using Microsoft.Win32.SafeHandles;
using System.Runtime.CompilerServices;

namespace Unity.IO.Compression
{
	internal enum BlockType
	{
		Uncompressed,
		Static,
		Dynamic
	}
}
