/*
 * Produces text or time-zone-shifted CY values, using the time zone returned by settings.dy().
 * Both public methods shift the value only when Rf() returns 0. In that case ToText prints it to
 * milliseconds; otherwise it uses aJ with a date-only or empty pattern. ToTimeZone returns any
 * other input unchanged.
 */
namespace dmp200O
{
  using System;
  using System.Data.Common;

  internal sealed class DateTimeConverter {

    static private readonly string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

    private static string FormatInTimeZone(CY value, System.TimeZoneInfo timeZone, string format) {
      // RW() is treated as local time before the conversion.
      var text = TimeZoneInfo.ConvertTime(value.RW(), TimeZoneInfo.Local, timeZone).ToString(format);
      {
        var result = text;
        return result;
      }
    }

    public static string ToText(CY value, VhO settings) {
      string text;
      System.TimeZoneInfo timeZone;
      string result;
      var notDateTime = !(value.Rf() == 0);
      if (!notDateTime) {
        timeZone = settings.dy();
        text = FormatInTimeZone(value, timeZone, DateTimeFormat);
      } else {
        notDateTime = !(value.Rf() == 1);
        if (!notDateTime) {
          text = value.aJ("yyyy-MM-dd");
        } else {
          text = value.aJ("");
        }
      }
      result = text;

      return result;
    }

    public static CY ToTimeZone(CY value, VhO settings) {
      System.TimeZoneInfo timeZone;
      string text;
      System.DateTime converted;
      CY result;
      var notDateTime = !(value.Rf() == 0);
      if (!notDateTime) {
        timeZone = settings.dy();
        text = FormatInTimeZone(value, timeZone, DateTimeFormat);
        // Parsing the text back keeps the shifted wall-clock time only to whole milliseconds,
        // because the pattern drops finer ticks.
        converted = DateTime.ParseExact(text, DateTimeFormat, null);
        result = new CY(converted.Ticks);
      } else {
        result = value;
      }

      return result;
    }


  }
}
