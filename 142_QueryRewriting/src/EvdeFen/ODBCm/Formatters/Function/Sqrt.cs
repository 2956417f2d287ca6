using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for SQRT: returns the square root of one number.
  /// </summary>
  class Sqrt : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'>
        <input name='float_expression' desc='The expression of type float.' required='true' />
        <output desc='The square root of the specified float expression.' xs:type='double'/>
      </rsb:info>
      */
      string attr ="<rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the square root of the specified float value.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      // Extra arguments pass and are never read.
      if (args.Length < 1) {
        throw new FormatterException("SQRT", "You must set one parameter.");
      }
      // Check Arguments
      double[] doubleArr = new double[1];
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("SQRT", args[0]);
      }
      // Perform conversion
      return Math.Sqrt(doubleArr[0]) + "";
    }
  }
}
