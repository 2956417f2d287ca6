/*
 * Implements SQRT: the first argument is parsed to a double through NumericParser and Math.Sqrt's
 * result is returned as text.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
internal class SqrtFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=" + "http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        // Only a missing argument is rejected; any arguments after the first are ignored.
        if (args.Length < 1)  {
          throw FunctionErrors.Create("SQRT", "You must set one parameter.");
        }

        double[] dd = new double[1];
        if (!NumericParser.TryParse(args[0], dd)) {
          NumericParser.ThrowInvalid("SQRT", args[0]);
        }

        // Return the result.
        String res = "" + Math.Sqrt(dd[0]);
        // Math.Sqrt returns NaN for negative input, and that NaN is what gets turned into text;
        // "16" gives "4".
        return res;
    }
}
}
