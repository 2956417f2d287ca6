/*
 * Implements EXP: parses the single argument as a float through FunctionUtils.ParseFloat and
 * returns e raised to that value, as text.
 */
using System;

namespace fn240G
{
	internal class Exp : FunctionBase, IDynamic {
        public string Info() {
            string str = "<rsb:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></rsb:info>";
			return str;
		}

		public override string Execute(string[] parameters) {
			if (parameters.Length != 1) {
				throw FnTextAlert.CreateError("EXP", "You must set one parameter.");
			}
			float[] val = { 0 };
			bool valSuccess = FunctionUtils.ParseFloat(parameters[0], val);
			if (!valSuccess) {
				FunctionUtils.UnableToCastToFloat("EXP", parameters[0]);
			}
			// The float is widened to double for Math.Pow, so an input of 1 gives
			// 2.718281828459045. Any float rounding of the input still carries through to the
			// result.
			String ret = "" + Math.Pow(Math.E, val[0]);
			return ret;
		}
	}
}
