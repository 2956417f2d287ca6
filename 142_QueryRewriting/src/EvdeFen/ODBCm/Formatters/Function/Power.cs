using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for POWER: raises the first number to the power of the second.
  /// </summary>
  class Power : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'>
        <input name='float_expression' desc='The float expression.' required='true' />
        <input name='y' desc='The power to raise float_expression to.' required='true' />
        <output desc='The value of the specified expression raised to the specified power.' xs:type='double'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the value of the specified float expression raised to the specified power..
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {

      // Exactly two arguments are required, with no optional form.
      if (args.Length != 2) {
        throw new FormatterException("POWER", "Two parameters are required.");
      }

      // Check arguments
      double[] doubleArr = new double[1];
      // The shared array is reused, so number is copied out before the second parse overwrites
      // slot 0.
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("POWER", args[0]);
      }
      double number = doubleArr[0];

      if (!MathUtils.CheckNumber(args[1], doubleArr)) {
        MathUtils.ThrowNumberError("POWER", args[1]);
      }
      double powerVal = doubleArr[0];

      // Compute result
      return Math.Pow(number, powerVal) + "";
    }
  }
}
