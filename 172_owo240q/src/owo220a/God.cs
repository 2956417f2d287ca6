/*
 * Converts time and timestamp_ntz text as (seconds times C plus the fraction part) divided by P.
 * Only timestamp_ntz adds W and subtracts the current local offset, less any daylight delta.
 */
using System;
namespace owo220a
{

internal sealed class God : GoL
{
  public override string JY(string value, GoU type)
  {
    if (value == null)
    {
      return null;
    }
    long[] parts = y(value, ".", value.Length);
    long ticks = (parts[0] * GoL.C + parts[1]) / GoL.P;
    if (IF.Uj(type.W, "timestamp_ntz"))
    {
      ticks += GoL.W;
      long offsetTicks = (long)System.DateTimeOffset.Now.Offset.TotalMilliseconds * GoL.a;
      if (czb.IsDaylightSavingTime(System.DateTime.Now))
      {
        offsetTicks -= czb.GetDaylightChanges(System.DateTime.Now.Year).Delta.Ticks;
      }
      ticks -= offsetTicks;
    }
    return IF.Ur(ticks);
  }
}

}
