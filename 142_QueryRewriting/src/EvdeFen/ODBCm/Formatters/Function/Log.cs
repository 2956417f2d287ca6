using System;
using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for LOG: takes a number and an optional base, with the natural logarithm used when
  /// no base is given.
  /// </summary>
  class Log : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'>
        <input name='float_expression' desc='The float expression.' required='true' />
        <input name='base' desc='The optional integer argument that sets the base for the logarithm.'/>
        <output desc='The natural logarithm.' xs:type='double'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the logarithm of the specified float expression.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      // Only the count is checked, so a third argument is accepted and never read.
      if (args.Length < 1) {
        throw new FormatterException("LOG", "At least one parameter is required.");
      }
      double[] doubleArr = new double[1];
      // The one-element array acts as an out slot and is reused below for the base, so number must
      // be read out first.
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("LOG", args[0]);
      }
      double number = doubleArr[0];
      // With no base the quotient is ln(x)/ln(e) = ln(x), for example LOG(100) gives about 4.605.
      double logBase = Math.E;
      if (args.Length > 1) {
        if (!MathUtils.CheckNumber(args[1], doubleArr)) {
          MathUtils.ThrowNumberError("LOG", args[1]);
        }
        logBase = doubleArr[0];
      }

      // Compute Logarithm
      string resultString = (Math.Log(number) / Math.Log(logBase)) + "";

      // Return Result
      return resultString;
    }
  }
}
