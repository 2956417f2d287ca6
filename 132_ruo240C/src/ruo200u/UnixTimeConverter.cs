/*
 * Converts between DateTime tick counts and milliseconds since 1970-01-01. Both directions use
 * epochOffset, the epoch in milliseconds, which the static constructor computes once.
 */
using System;

namespace ruo200u
{
  internal sealed class UnixTimeConverter
  {
    private static long epochOffset;

    public static long LocalTicksToUnixMilliseconds(long ticks)
    {
      // The new DateTime has unspecified kind, and ToUniversalTime treats that kind as local time.
      DateTime time = new DateTime(ticks);
      time = time.ToUniversalTime();
      return time.Ticks / 10000L - epochOffset;
    }

    public static long UnixMillisecondsToLocalTicks(long milliseconds)
    {

      DateTime time = new DateTime((milliseconds + epochOffset) * 10000L);
      time = time.ToLocalTime();
      return time.Ticks;
    }

    static UnixTimeConverter()
    {
      DateTime epoch = new DateTime(1970, 1, 1);
      DateTime start = new DateTime(1, 1, 1);
      // The difference is 621355968000000000 ticks, so epochOffset is 62135596800000 ms.
      UnixTimeConverter.epochOffset = (epoch - start).Ticks / 10000L;
    }

  }
}
