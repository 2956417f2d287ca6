/*
 * Low-level byte-array helpers: CopyBytes copies a range from one array into another, and
 * ReverseBytes flips an array's byte order in place.
 */
using System;

namespace BigQueryConnector {
// internal utility class
internal static class ByteArrayUtil {

  const int ARRAY_COPY_SIZE_THRESHOLD = 12;

  internal static void CopyBytes(byte[] src, int srcOffset, byte[] dest, int destOffset, int count)
  {
    // Counts above 12 go to Buffer.BlockCopy and 12 or fewer use the plain loop; for example,
    // count 12 loops and count 13 block-copies.
    bool useBlockCopy = count > ARRAY_COPY_SIZE_THRESHOLD;
    if (useBlockCopy) {
      Buffer.BlockCopy(src, srcOffset, dest, destOffset, count);
    } else {
      int endIdx = srcOffset + count;
      for (int i = srcOffset; i < endIdx; i++) {
        dest[destOffset++] = src[i];
      }
    }
  }

  internal static void ReverseBytes(byte[] value)
  {
    int p1 = 0, p2 = value.Length - 1;
    while (p1 < p2) {
      byte t = value[p1];
      value[p1] = value[p2];
      value[p2] = t;
      ++p1;
      --p2;
    }
  }
}

}
