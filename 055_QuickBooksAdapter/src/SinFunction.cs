/*
 * Implements SIN: exactly one argument is parsed to a double through NumericParser, treated as
 * radians, and Math.Sin's result is returned as text.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
internal class SinFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=" + "http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></rsb:info>";
        return info;
    }

    public override String Evaluate(String[] args) {
        if (args.Length != 1)  {
          throw FunctionErrors.Create("SIN", "You must set one parameter.");
        }

        // The one-element array is the slot TryParse fills; ThrowInvalid receives the function
        // name and the unparsed text.
        double[] dd = new double[1];
        if (!NumericParser.TryParse(args[0], dd))  {
          NumericParser.ThrowInvalid("SIN", args[0]);
        }

        // Return the result.
        String res = "" + Math.Sin(dd[0]);
        // The double was turned into text with default formatting, which follows the current
        // culture's number format; for example "0" gives "0".
        return res;
    }
}
}
