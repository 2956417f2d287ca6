/*
 * Static time and array helpers. v returns the current UTC time as milliseconds since 1970-01-01,
 * and M wraps Array.Copy.
 */
using System;

namespace ruo200u
{
  internal sealed class SystemUtil
  {
    internal static long v()
    {
      return (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
    }

    internal static void M(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
    {
      // Returning early for a zero or negative length keeps such calls away from Array.Copy, which
      // throws on a negative length.
      if (!(length > 0))
        return;

      System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
    }
  }
}
