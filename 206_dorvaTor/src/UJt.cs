/*
 * Implements SIN: YB returns the descriptor, and Yi takes exactly one argument, converts it
 * through UJV.y into a one-element array and returns Math.Sin of that value as text.
 */
using System;

namespace dorvaTor {
    class UJt : AB, Al {
        public string YB() {
            string info = "<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></rsb:info>";
            return info;
        }


        public override string Yi(string[] values) {
            if (values.Length != 1) {
                throw PJ.p("SIN", "You must set one parameter.");
            }

            double[] doubleValue = new double[1];
            if (!UJV.y(values[0], doubleValue)) {
                UJV.j("SIN", values[0]);
            }

            // Math.Sin works in radians and gives NaN for NaN or infinite input; the + ""
            // conversion formats the double with the current culture.
            string result = Math.Sin(doubleValue[0]) + "";

            return result;
        }
    }
}
