/*
 * Converts text of the form value, space, offset. The value part becomes ticks as in God plus W,
 * and the offset shifts the result by (offset minus 1440) times S/60. For example, an offset of
 * 1500 adds 36,000,000,000.
 */
using System;
namespace owo220a
{

internal sealed class Goj : GoL
{
  public override string JY(string value, GoU type)
  {
    if (value == null)
    {
      return null;
    }
    int spaceIndex = value.IndexOf(" ");
    if (spaceIndex < 0)
    {
      throw new Ad("CoreException", IF.sf("Failed to convert the value '{0}' to type '{1}'.", value, "timestamp_tz"));
    }
    long[] parts = y(value, ".", spaceIndex);
    long ticks = GoL.W + (parts[0] * GoL.C + parts[1]) / GoL.P;
    long offsetMinutes = IF.a(value, spaceIndex + 1, value.Length - spaceIndex - 1);
    long offsetTicks = (offsetMinutes - 1440L) * GoL.S / 60L;
    return IF.Ur(ticks + offsetTicks);
  }
}

}
