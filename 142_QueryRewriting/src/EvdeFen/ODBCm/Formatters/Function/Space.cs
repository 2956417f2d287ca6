using System;
using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for SPACE: returns a run of spaces.
  /// </summary>
  class Space : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'>
        <input name='repeatcount' desc='The number of spaces.' required='true' />
        <output desc='The string of spaces.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException(GetType().Name, "You must set one parameter.");
      }
      string result;
      // A null count gives empty text.
      if (args[0] == null) {
        result = "";
      } else {
        String spaces = "";
        int num = 0;
        try {
          // Text that is not a number leaves num at 0, and zero or negative counts also give empty
          // text.
          num = int.Parse(args[0]);
        }
        catch (Exception) { }
        while (num > 0) {
          // Each pass builds a new string, so the cost grows with the square of the count.
          spaces += " ";
          num--;
        }
        result = spaces;
      }
      return result;
    }

  }
}
