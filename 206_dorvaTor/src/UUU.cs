/*
 * Implements SQRT: YB returns the descriptor, and Yi converts the first argument through UJV.y and
 * returns Math.Sqrt of it as text.
 */
using System;

namespace dorvaTor {
    class UUU : AB, Al {
        public string YB() {
            string info = "<rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            // Only an empty list is rejected; arguments after the first are ignored.
            if (values.Length < 1) {
                throw PJ.p("SQRT", "You must set one parameter.");
            }

            double[] resultDouble = new double[1];
            if (!UJV.y(values[0], resultDouble)) {
                UJV.j("SQRT", values[0]);
            }

            // Math.Sqrt returns NaN for a negative value rather than throwing.
            string result = Math.Sqrt(resultDouble[0]) + "";


            return result;
        }
    }
}
