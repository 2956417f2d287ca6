/*
 * Converts timestamp_ltz text the same way as God, but always adds the current local offset (less
 * the daylight delta while daylight saving applies now) and then W.
 */
using System;
namespace owo220a
{

internal sealed class Goo : GoL
{
  public override string JY(string value, GoU type)
  {
    if (value == null)
    {
      return null;
    }
    long[] parts = y(value, ".", value.Length);
    long ticks = (parts[0] * GoL.C + parts[1]) / GoL.P;
    long offsetTicks = (long)System.DateTimeOffset.Now.Offset.TotalMilliseconds * GoL.a;
    if (czb.IsDaylightSavingTime(System.DateTime.Now))
    {
      offsetTicks -= czb.GetDaylightChanges(System.DateTime.Now.Year).Delta.Ticks;
    }
    ticks += offsetTicks;
    return IF.Ur(ticks + GoL.W);
  }
}

}
