using System;
using System.Linq;
using System.Text;
using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for REPLICATE: repeats a string a given number of times. Round also calls it to
  /// build zero padding.
  /// </summary>
  class Replicate : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'>
        <input name='string_expression' desc='The string to replicate.' req='true' />
        <input name='integer_expression' desc='The repeat count.' req='true' />
        <output desc='The replicated string.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string to replicate.' req='true' /><input name='integer_expression' desc='The repeat count.' req='true' /><output desc='The replicated string.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length != 2) {
        throw new FormatterException(GetType().Name, "You must set two parameters.");
      }
      string result;
      if (args[0] == null) {
        // A null string gives empty text rather than null, and the count is not parsed in that
        // case.
        result = "";  // special case
      } else {
        int repeat = 0;
        try {
          repeat = int.Parse(args[1]);
        }
        catch (Exception) {
          // Text that is not a number is an error, while zero or a negative count gives null
          // below.
          throw new FormatterException("replicate", "You must provide a positive number for the repeat count.");
        }
        if (repeat < 1) {
          result = null;
        }
        else {
          // Computer result
          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          string repStr = args[0];
          // The builder grows by the string's length each pass, so a large count multiplies memory
          // use.
          while (repeat > 0) {
            sb.Append(repStr);
            repeat--;
          }
          result = sb.ToString();
        }
      }
      return result;
    }

  }
}
