using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for LOG10: returns the base-10 logarithm of one number.
  /// </summary>
  class Log10 : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'>

        <input name='float_expression' desc='The expression of type float.' required='true' />

        <output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the base-10 logarithm of the specified float expression.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      // Extra arguments pass this check and are never read.
      if (args.Length < 1) {
        throw new FormatterException("LOG10", "You must set one parameter.");
      }
      // Check Arguments
      double[] doubleArr = new double[1];
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("LOG10", args[0]);
      }
      // Math.Log10 gives negative infinity for 0 and NaN for negative input, and both come back as
      // text rather than as an error.
      return Math.Log10(doubleArr[0]).ToString();
    }
  }
}
