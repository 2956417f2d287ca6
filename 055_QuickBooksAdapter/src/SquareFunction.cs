using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
/// <summary>
/// Implements SQUARE: the first argument is parsed to a double through NumericParser, multiplied by
/// itself, and returned as text.
/// </summary>
internal class SquareFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=" + "http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></rsb:info>";
        return info;
    }

    public override String Evaluate(String[] args) {
        // Arguments beyond the first are accepted and ignored.
        if (args.Length < 1)  {
          throw FunctionErrors.Create("SQUARE", "You must set one parameter.");
        }

        double[] dd = new double[1];
        if (!NumericParser.TryParse(args[0], dd))  {
          NumericParser.ThrowInvalid("SQUARE", args[0]);
        }

        // Return the result.
        String res = "" + (dd[0] * dd[0]);
        // This is a plain double multiplication, so "3" gives "9", and a value whose square
        // exceeds the double range becomes positive infinity.
        return res;
    }
}
}
