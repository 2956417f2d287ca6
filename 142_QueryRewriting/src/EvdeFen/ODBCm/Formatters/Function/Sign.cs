using EvdeFen.ODBCm.Formatters;

namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for SIGN: returns "-1", "0" or "1" as text.
  /// </summary>
  class Sign : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'>
        <input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' />
        <output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/>
      </rsb:info>
      */
      string attr ="<rsb:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException("SIGN", "You must set one parameter.");
      }
      // Check Arguments
      double[] doubleArr = new double[1];
      // Parsing goes through Double.Parse, so "NaN" is accepted.
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("SIGN", args[0]);
      }
      double number = doubleArr[0];

      string result;
      // Negative zero compares equal to 0, so it gives "0". NaN fails both tests and falls through
      // to "1".
      if (number == 0) {
        result = "0";
      } else if (number < 0) {
        result = "-1";
      } else {
        result = "1";
      }
      return result;
    }
  }
}
