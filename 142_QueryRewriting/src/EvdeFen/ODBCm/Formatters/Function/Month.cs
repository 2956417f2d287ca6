using System;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for MONTH: delegates to a shared Date_DatePart instance.
  /// </summary>
  class Month : BaseFormatter, IFormatter {

    /// <summary>
    /// Static, so one instance is shared by every call.
    /// </summary>
    private static Date_DatePart MonthMethod = new Date_DatePart();

    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'>
        <input name='date' desc='The datetime string.' req=true/>
        <output desc='The integer that represents the month of the specified date.' xs:type='int'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException("MONTH", "You must set one parameter.");
      }

      //Logic
      string result = MonthMethod.BW(args[0], new string[0]);
      //https://msdn.microsoft.com/en-us/library/ms174420.aspx
      return result;
    }
  }
}
