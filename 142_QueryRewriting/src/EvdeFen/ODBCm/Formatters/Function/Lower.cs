using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for LOWER: takes exactly one argument and passes null through unchanged.
  /// </summary>
  class Lower : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'>
        <input name='character_expression' desc='The character expression.' required='true' />
        <output desc='The string in lowercase.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the character expression with the uppercase character data converted to lowercase.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException("lower", "You must set one parameter.");
      }
      string result;
      // A null input stays null rather than failing on ToLower.
      if (args[0] == null) {
        result = null;
      } else {
        // ToLower uses the current culture, so the mapping of some letters can depend on the
        // thread's culture.
        result = args[0].ToLower();
      }
      return result;
    }
  }
}
