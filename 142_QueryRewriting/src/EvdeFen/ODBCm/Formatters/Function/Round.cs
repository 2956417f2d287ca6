using System;
using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for ROUND: rounds or truncates to a given length, then formats using the input's own
  /// count of decimal digits.
  /// </summary>
  class Round : BaseFormatter, IFormatter {
    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'>
        <input name='numeric_expression' desc='The expression of a numeric data type.' required='true' />
        <input name='length' desc='The precision to round the numeric expression to.' required='true' />
        <input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' />
        <output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of a numeric data type.' required='true' /><input name='length' desc='The precision to round the numeric expression to.' required='true' /><input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
      return attr;
    }

    /// <summary>
    /// Returns the numeric value rounded to the specified length or precision.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override string Run(string[] args) {
      // Two or three arguments are accepted.
      if (args.Length < 2) {
        throw new FormatterException("ROUND", "You must set at least two parameters.");
      }
      if (args.Length > 3) {
        throw new FormatterException("ROUND", "You can set at most three parameters.");
      }

      int orignalDecimalCount = 0;
      // The decimal count is taken from the raw text, so "1.250" counts 3 digits. This assumes '.'
      // is the separator. A null first argument yields a null result.
      if (args[0] == null) {
        return null;
      }
      int decimalLocation = args[0].IndexOf('.');
      if (decimalLocation > -1) {
        orignalDecimalCount = args[0].Substring(decimalLocation + 1).Length;
      }

      double[] doubleArr = new double[1];
      if (!MathUtils.CheckNumber(args[0], doubleArr)) {
        MathUtils.ThrowNumberError("ROUND", args[0]);
      }
      double dNum = doubleArr[0];

      int[] intArr = new int[1];
      if (!MathUtils.CheckInt(args[1], intArr)) {
        MathUtils.ThrowIntError("ROUND", args[1]);
      }
      int length = intArr[0];

      bool truncate = false;
      int[] intTmp = new int[1];
      if (args.Length > 2) {
        if (!MathUtils.CheckInt(args[2], intTmp)) {
          MathUtils.ThrowIntError("ROUND", args[2]);
        }
        // Any nonzero third argument selects truncation, matching the documented function flag.
        if (intTmp[0] != 0) {
          truncate = true;
        }
      }

      // Perform conversion
      double resultDouble = MathUtils.Round(orignalDecimalCount, dNum);
      if (truncate) {
        resultDouble = MathUtils.Truncate(length, resultDouble);
      } else {
        resultDouble = MathUtils.Round(length, resultDouble);
      }

      // Perform formatting
      string format = "0";
      if (orignalDecimalCount > 0) {
        // Pads the format with one zero per original decimal, for example "0.000" for three
        // digits. The precision of the input is kept even after rounding to fewer digits.
        format = format + "." + new Replicate().Run(new String[] { "0", orignalDecimalCount + "" });
      }
      // "0" keeps the leading zero, so 0.5 formats as "0.500" when there are three digits.
      string resultString = resultDouble.ToString(format);
      return resultString;
    }
  }
}
