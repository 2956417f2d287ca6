using System;
using System.Linq;
using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for REVERSE: reverses the characters of one string.
  /// </summary>
  class Reverse : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'>
        <input name='string_expression' desc='The string.' required='true' />
        <output desc='The reversed string.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string.' required='true' /><output desc='The reversed string.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException("reverse", "You must set one parameter.");
      }
      string result;
      if (args[0] == null) {
        result = null;
      } else {
        char[] str = args[0].ToCharArray();
        // Reverses UTF-16 code units, so surrogate pairs and combining marks come out split or
        // reordered.
        Array.Reverse(str);
        result = new string(str);
      }
      return result;
    }

  }
}
