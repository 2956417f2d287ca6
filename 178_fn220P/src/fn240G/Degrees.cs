/*
 * Implements a DEGREES function. Execute parses its single argument as a double through a
 * one-element array that FunctionUtils.ParseDouble fills, reports a failed parse through
 * UnableToCastToDouble, and returns FunctionUtils.ToDegrees of the value as text.
 */
namespace fn240G
{
	internal class Degrees : FunctionBase, IDynamic {
		public string Info() {
			string str = "<rsb:info title='DEGREES ( numeric_expression )' desc='Returns the angle in degrees for the angle specified in radians.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='numeric_expression' desc='The angle in radians, an expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The angle in degrees for the angle specified in radians.' xs:type='double'/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length != 1) {
				throw FnTextAlert.CreateError("DEGREES", "You must set one parameter.");
			}

			// The array acts as an output slot: ParseDouble writes the parsed value into element
			// 0.
			double[] val = { 0 };
			bool valSuccess = FunctionUtils.ParseDouble(parameters[0], val);
			if (!valSuccess) {
				FunctionUtils.UnableToCastToDouble("DEGREES", parameters[0]);
			}
			return "" + FunctionUtils.ToDegrees(val[0]);
		}
	}
}
