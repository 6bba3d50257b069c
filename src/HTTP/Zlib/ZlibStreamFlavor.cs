/*
 * Names the three stream formats: zlib, raw deflate and gzip.
 */
namespace HTTP.Zlib
{
  internal enum ZlibStreamFlavor
  {
    ZLIB = 1950,
    DEFLATE = 1951,
    GZIP = 1952
  }
}
