/*
 * Implements FLOOR: parses the single argument as a double and returns its floor, converted by
 * FunctionUtils.ToInt, as text.
 */
using System;

namespace fn240G
{
	internal class Floor : FunctionBase, IDynamic {
		public string Info() {
			string str = "<rsb:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length != 1) {
				throw FnTextAlert.CreateError("FLOOR", "You must set one parameter.");
			}

			// One-element array used as an output slot that ParseDouble fills.
			double[] val = { 0 };
			bool valSuccess = FunctionUtils.ParseDouble(parameters[0], val);
			if (!valSuccess) {
				FunctionUtils.UnableToCastToDouble("FLOOR", parameters[0]);
			}

			// Math.Floor rounds toward negative infinity, so 2.7 gives 2 and -2.5 gives -3 before
			// the integer conversion.
			return "" + FunctionUtils.ToInt(Math.Floor(val[0]));
		}
	}
}
