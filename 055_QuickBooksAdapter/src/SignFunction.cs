/*
 * Implements SIGN: the single argument is parsed as a double through NumericParser and mapped to
 * the text "1", "0" or "-1" by comparison with zero.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class SignFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=" + "http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        if (args.Length != 1)  {
          throw FunctionErrors.Create("SIGN", "You must set one parameter.");
        }

        // TryParse writes the parsed value into this one-element array rather than returning it;
        // on failure the raw text is passed to ThrowInvalid.
        double[] dd = new double[1];
        if (!NumericParser.TryParse(args[0], dd))  {
          NumericParser.ThrowInvalid("SIGN", args[0]);
        }

        // Return the result.
        String res;
        // A value of negative zero compares equal to 0.0 and so yields "0". For example "-3.5"
        // yields "-1" and "0.001" yields "1".
        if (dd[0] == 0.0) {
            res = "0";
        } else if (dd[0] < 0.0) {
            res = "-1";
        } else {
            res = "1";
        }
        return res;
    }
}
}
