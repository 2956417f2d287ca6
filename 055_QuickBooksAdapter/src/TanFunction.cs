/*
 * Implements TAN: the first argument is parsed to a double through NumericParser, treated as
 * radians, and Math.Tan's result is returned as text.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
internal class TanFunction : FunctionBase, IFunctionInfo {

	public string GetInfo() {
        string info = "<rsb:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=" + "http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></rsb:info>";
        return info;
    }

    public override String Evaluate(String[] args) {
        // Only an empty argument list is rejected; extra arguments are ignored.
        if (args.Length < 1)  {
          throw FunctionErrors.Create("TAN", "You must set one parameter.");
        }

        double[] dd = new double[1];
        if (!NumericParser.TryParse(args[0], dd)) {
          NumericParser.ThrowInvalid("TAN", args[0]);
        }

        // Return the result.
        String res = "" + Math.Tan(dd[0]);
        // Near odd multiples of pi/2 the tangent becomes very large rather than failing, since
        // those angles are not exact doubles; "0" gives "0".
        return res;
    }
}
}
