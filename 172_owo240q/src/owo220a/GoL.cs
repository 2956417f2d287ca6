/*
 * Converts date and time text to IF.Ur strings through subclasses chosen by q. Date goes to Gop,
 * time and timestamp_ntz to God, timestamp_ltz to Goo, timestamp_tz to Goj, and any other name
 * yields null. The subclasses split the text with y and scale the parts with the shared long
 * constants.
 */
using System;
namespace owo220a
{

internal abstract class GoL
{
  protected internal System.TimeZone czb;

  public abstract string JY(string value, GoU type);

  public static GoL q(string typeName)
  {
    if (IF.Uj(typeName, "date"))
    {
      return new Gop();
    }
    if (IF.Uj(typeName, "timestamp_ntz") || IF.Uj(typeName, "time"))
    {
      return new God();
    }
    if (IF.Uj(typeName, "timestamp_ltz"))
    {
      return new Goo();
    }
    if (IF.Uj(typeName, "timestamp_tz"))
    {
      return new Goj();
    }
    return null;
  }

  /// <summary>
  /// y fills this shared buffer and returns it, so every call on one instance hands back the same
  /// array and overwrites the last result. Read both parts before calling y again.
  /// </summary>
  protected internal long[] j = new long[2];

  protected internal GoL()
  {
    czb = System.TimeZone.CurrentTimeZone;
  }

  protected internal long[] y(string text, string separator, int length)
  {
    int separatorIndex = text.IndexOf(separator);
    // Without the separator, the first length characters go to j[0] and j[1] is 0. With it, the
    // text before the separator goes to j[0] and the text after it, up to length, goes to j[1].
    if (separatorIndex < 0)
    {
      this.j[0] = IF.a(text, 0, length);
      this.j[1] = 0;
    }
    else
    {
      int fractionStart = separatorIndex + 1;
      this.j[0] = IF.a(text, 0, separatorIndex);
      this.j[1] = IF.a(text, fractionStart, length - fractionStart);
    }
    long[] parts;
    parts = this.j;
    return parts;
  }

  protected internal static readonly long W = 621355968000000000;
  protected internal static readonly long cza = 864000000000;
  protected internal static readonly long O = 10000;
  protected internal static readonly long C = 1000000000;
  protected internal static readonly long P = 100;
  protected internal static readonly long a = 10000;
  protected internal static readonly long S = 3600000 * a;
}

}
