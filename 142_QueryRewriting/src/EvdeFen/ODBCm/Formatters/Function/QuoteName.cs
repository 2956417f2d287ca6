using System.Linq;
using System.Text;
using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for QUOTENAME: wraps a string in delimiters and doubles the closing delimiter inside
  /// it.
  /// </summary>
  class QuoteName : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'>
        <input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' />
        <input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' />
        <output desc='The quoted string.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length < 1) {
        throw new FormatterException(GetType().Name, "At least one parameter is required.");
      }
      if (args.Length > 2) {
        throw new FormatterException(GetType().Name, "You must set two parameters.");
      }
      // Null, empty or longer than 128 characters gives null rather than an error.
      if (args[0] == null || args[0].Length <= 0 || args[0].Length > 128) {
        // Can't be null, must be greater than 0 and less 128
        return null;
      }
      string str = args[0];
      char delim = ']';
      // Only the first character of the second argument is used, and it is not checked against the
      // allowed set.
      if (args.Length > 1 && args[1] != null && args[1].Length > 0) {
        delim = args[1][0];
      }
      // Both '[' and ']' select the bracket pair, so embedded ']' is what gets doubled.
      if (delim == '[') {
        // If left bracket, switch to right bracket
        delim = ']';
      }
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // If right bracket append left bracket, else delim twice
      if (delim == ']') {
        sb.Append('[');
      } else {
        sb.Append(delim);
      }
      // Only the closing delimiter is escaped, for example "a]b" becomes "[a]]b]".
      for (int i = 0; i < str.Length; i++) {
        char c = str[i];
        if (c == delim) {
          // Quote delim within string
          sb.Append(c).Append(c);
        }
        else {
          sb.Append(c);
        }
      }
      sb.Append(delim);
      return sb.ToString();
    }
  }
}
