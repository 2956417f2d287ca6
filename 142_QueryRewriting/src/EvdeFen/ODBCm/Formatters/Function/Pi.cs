using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for PI: takes no arguments.
  /// </summary>
  class Pi : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='PI ( )' desc='Returns the constant value of pi.'>

        <output desc='The constant value of pi.' xs:type='double'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the constant value of pi.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      if (args.Length != 0) {
        // The error names LOG even though this is PI.
        throw new FormatterException("LOG", "No parameters are accepted.");
      }
      // Concatenation uses the default double-to-text conversion, about 15 significant digits.
      return Math.PI + "";
    }
  }
}
