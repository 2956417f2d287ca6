/*
 * Implements TAN: YB returns the descriptor, and Yi converts the first argument through UJV.y and
 * returns Math.Tan of it as text.
 */
using System;

namespace dorvaTor {
    class UUB : AB, Al {
        public string YB() {
            string info = "<rsb:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></rsb:info>";
            return info;
        }


        public override string Yi(string[] values) {
            // Only an empty list is rejected; arguments after the first are ignored.
            if (values.Length < 1) {
                throw PJ.p("TAN", "You must set one parameter.");
            }

            double[] resultDouble = new double[1];
            if (!UJV.y(values[0], resultDouble)) {
                UJV.j("TAN", values[0]);
            }

            // Math.Tan takes radians; at pi/2 it returns a very large finite number, because pi/2
            // is not exact in a double.
            string result = Math.Tan(resultDouble[0]) + "";


            return result;
        }
    }
}
