/*
 * Holds the date and time fields of a binary log value as plain integers. CdcResultSet turns it
 * into a TimeValueBox, using year, month and day for date columns or all seven fields for datetime
 * columns.
 */
namespace QueryEngine
{
  
internal sealed class DateTimeParts
{
  public DateTimeParts(int year, int month, int day, int hour, int minute, int second, int microsecond)
  {
    this.Year = year;
    this.Month = month;
    this.Day = day;
    this.Hour = hour;
    this.Minute = minute;
    this.Second = second;
    this.Microsecond = microsecond;
  }

  public override string ToString()
  {
    string result;
    
      // Fields are not padded: 2, 3, 4, 5, 6, 7, 8 prints as "2:3:4 5:6:7.8".
      result = this.Year + ":" + this.Month + ":" + this.Day + " " + this.Hour + ":" + this.Minute + ":" + this.Second + "." + this.Microsecond;
    return result;
  }

  public static DateTimeParts Zero = new DateTimeParts(0, 0, 0, 0, 0, 0, 0);
  public readonly int Year;
  public readonly int Month;
  public readonly int Day;
  public readonly int Hour;
  public readonly int Minute;
  public readonly int Second;
  public readonly int Microsecond;
}
}
