using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for SIN: returns the sine of an angle in radians.
  /// </summary>
  class Sin : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'>
        <input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' />
        <output desc='The trigonometric sine.' xs:type='double'/>
      </rsb:info>
      */
      string attr ="<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the trigonometric sine of the specified float using radian measure.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      // Exactly one argument is required.
      if (args.Length != 1) {
        throw new FormatterException("SIN", "You must set one parameter.");
      }

      // Check Arguments
      double[] doubleArr = new double[1];
      // Degrees must be converted first, for example through RADIANS, since input is treated as
      // radians.
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("SIN", args[0]);
      }
      // Compute Result
      return Math.Sin(doubleArr[0]) + "";
    }
  }
}
