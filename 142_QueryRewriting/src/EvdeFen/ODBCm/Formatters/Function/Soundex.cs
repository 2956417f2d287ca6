using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for SOUNDEX: returns a four-character code, a letter followed by digits and padded
  /// with zeros.
  /// </summary>
  class Soundex : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'>
        <input name='character_expression' desc='The alphanumeric expression of character data.' req=true />
        <output desc='The four-character Soundex code.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the four-character Soundex code, based on how the string sounds when spoken.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException(GetType().Name, "You must set one parameter.");
      }
      // Null or empty input gives "0000".
      if (args[0] == null) {
        return "0000";
      }
      // If value equals null of length equals zero, return 0000
      if (args[0] == null || args[0].Length == 0) {
        return "0000";
      }

      // Compute result
      string resultString;
      // Uppercasing writes back into the caller's argument array.
      args[0] = args[0].ToUpper();
      // The first character is kept as is, even if it is not a letter.
      resultString = args[0][0] + "";
      string prev = "";
      for (int i = 0; i < args[0].Length; i++) {
        // Stops once a letter and three digits are collected.
        if (resultString.Length >= 4) {
          break;
        }
        char agent = args[0][i];
        int len = resultString.Length;
        switch (agent) {
          case 'B':
          case 'F':
          case 'P':
          case 'V':
            resultString += "1";
            break;
          case 'C':
          case 'G':
          case 'J':
          case 'K':
          case 'Q':
          case 'S':
          case 'X':
          case 'Z':
            resultString += "2";
            break;
          case 'D':
          case 'T':
            resultString += "3";
            break;
          case 'L':
            resultString += "4";
            break;
          case 'M':
          case 'N':
            resultString += "5";
            break;
          case 'R':
            resultString += "6";
            break;
          // Vowels, H, W, Y and non-letters add nothing. Adjacent equal codes are merged, and H and
          // W do not separate them.
          default:
            break;
        }
        string code = resultString.Substring(len);
        if (code.Length > 0 && (i == 0 || code == prev)) {
          resultString = resultString.Substring(0, len);
        }
        if (agent != 'H' && agent != 'W') {
          prev = code;
        }
      }
      // Check whether string is less than 4
      while (resultString.Length < 4) {
        resultString += "0";
      }
      return resultString;
    }
  }
}
