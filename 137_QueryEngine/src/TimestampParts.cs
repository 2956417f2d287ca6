/*
 * Seconds plus a sub-second count; CdcResultSet converts them to ticks, with ten ticks per Nanos
 * unit.
 */
namespace QueryEngine
{
  
internal sealed class TimestampParts
{
  public TimestampParts(int seconds, int nanos)
  {
    this.Seconds = seconds;
    this.Nanos = nanos;
  }

  public override string ToString()
  {
    string result;
    
      // Not padded: (3, 50) prints as "3.50".
      result = this.Seconds + "." + this.Nanos;
    return result;
  }

  public readonly int Seconds;
  public readonly int Nanos;
}
}
