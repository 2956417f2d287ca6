using System;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for SMALLDATETIMEFROMPARTS: builds a datetime from five integer parts, with seconds
  /// always zero.
  /// </summary>
  class SmallDateTimeFromParts : BaseFormatter, IFormatter {
    public string GetAttributes() {
       // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'>
        <input name='year' desc='The integer expression specifying the year.' req='true'/>
        <input name='month' desc='The integer expression specifying the month.' req='true'/>
        <input name='day' desc='The integer expression specifying the day.' req='true'/>
        <input name='hour' desc='The integer expression specifying the hour.' req='true'/>
        <input name='minute' desc='The integer expression specifying the minute.' req='true'/>
        <output desc='The datetime value for the specified date and time.' xs:type='datetime'/>
      </rsb:info>
      */
      string attr = "<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the datetime value for the specified date and time.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      // Exactly five arguments, in the order year, month, day, hour, minute.
      if (args.Length != 5) {
        throw new FormatterException(GetType().Name, "You must set five parameters.");
      }
      int year, month, day, hour, minute;
      // Each part is parsed separately so the error names the part that failed. Range checks such
      // as month 13 are left to DateTimeValue.
      try { year = int.Parse(args[0]); } catch (Exception) { throw new FormatterException(GetType().Name, "Year is not a valid value."); }
      try { month = int.Parse(args[1]); } catch (Exception) { throw new FormatterException(GetType().Name, "Month is not a valid value."); }
      try { day = int.Parse(args[2]); } catch (Exception) { throw new FormatterException(GetType().Name, "Day is not a valid value."); }
      try { hour = int.Parse(args[3]); } catch (Exception) { throw new FormatterException(GetType().Name, "Hour is not a valid value."); }
      try { minute = int.Parse(args[4]); } catch (Exception) { throw new FormatterException(GetType().Name, "Minutes is not a valid value."); }

      // Seconds are ignored because we are to convert to small datetime type
      string result = new DateTimeValue(year, month, day, hour, minute, 0).ToString("yyyy-MM-dd HH:mm:ss");
      return result;
    }
  }
}
