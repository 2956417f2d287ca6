using System;
using System.Linq;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for NCHAR: turns an integer code into a single character.
  /// </summary>
  class NChar : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'>
        <input name='integer_expression' desc='The integer from 0 through 255. ' req=true/>
        <output desc='The Unicode character corresponding to the specified integer code.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the Unicode character with the specified integer code as defined by the Unicode standard.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException(GetType().Name, "You must set one parameter.");
      }
      string result;
      // A null argument gives the character with code 0, not null.
      if (args[0] == null) {
        result = Convert.ToChar(0) + "";
      } else {
        // Convert string to int
        int i = -1;
        try {
          // If parsing fails, i stays -1, so text that is not a number gives null below.
          i = int.Parse(args[0]);
        } catch (Exception) { }
        // Any UTF-16 code unit from 0 to 65535 is accepted, wider than the 255 stated in the
        // documentation. Out-of-range values give null.
        if (i < 0 || i > 65535) {
          result = null;
        } else {
          result = Convert.ToChar(i) + "";
        }
      }
      return result;
    }

  }
}
