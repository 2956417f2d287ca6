using System;
using System.Linq;
using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for RIGHT: returns the last n characters.
  /// </summary>
  class Right : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'>
        <input name='character_expression' desc='The character expression.' required='true' />
        <input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' />
        <output desc='The substring.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' /><output desc='The substring.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length != 2) {
        // The error names LEFT even though this is RIGHT.
        throw new FormatterException("left", "You must set two parameters.");
      }
      string result;
      if (args[0] == null) {
        result = null;
      } else {
        // Compute result
        string str = args[0];
        int num = -1;
        try {
          // Parse failure leaves num at -1, so text that is not a number hits the negative-count
          // error below.
          num = int.Parse(args[1]);
        }
        catch (Exception) { }
        if (num < 0) {
          throw new FormatterException("right", "You must provide a positive number for the characters to count.");
        }
        // Max clamps the start, so a count longer than the string returns the whole string. For
        // example ("abc", 5) gives "abc" and ("abc", 2) gives "bc".
        result = str.Substring(Math.Max(0, str.Length - num));
      }
      return result;
    }

  }
}
