/*
 * Implements SQUARE: YB returns the descriptor, and Yi converts the first argument through UJV.y
 * and returns its square as text.
 */
namespace dorvaTor {
    class UUx : AB, Al {
        public string YB() {
            string info = "<rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></rsb:info>";
            return info;
        }


        public override string Yi(string[] values) {
            if (values.Length < 1) {
                throw PJ.p("SQUARE", "You must set one parameter.");
            }

            double[] resultDouble = new double[1];
            if (!UJV.y(values[0], resultDouble)) {
                UJV.j("SQUARE", values[0]);
            }

            // Values beyond about 1.34e154 square to Infinity rather than throwing, and arguments
            // after the first are ignored.
            string result = (resultDouble[0] * resultDouble[0]) + "";


            return result;
        }
    }
}
