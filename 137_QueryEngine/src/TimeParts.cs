/*
 * Holds a time value's sign flags, hours, minutes, seconds and fraction. CdcResultSet builds its
 * time result from the last four fields only.
 */
namespace QueryEngine
{
  
internal sealed class TimeParts
{
  public TimeParts(int sign, bool isNegative, int hours, int minutes, int seconds, int fraction)
  {
    this.Sign = sign;
    this.IsNegative = isNegative;
    this.Hours = hours;
    this.Minutes = minutes;
    this.Seconds = seconds;
    this.Fraction = fraction;
  }

  public override string ToString()
  {
    string result;
    
      // Omits both sign fields, so a negative time prints like a positive one.
      result = this.Hours + ":" + this.Minutes + ":" + this.Seconds + "." + this.Fraction;
    return result;
  }

  public static TimeParts Zero = new TimeParts(0, true, 0, 0, 0, 0);
  public readonly int Sign;
  public readonly bool IsNegative;
  public readonly int Hours;
  public readonly int Minutes;
  public readonly int Seconds;
  public readonly int Fraction;
}
}
