/*
 * Evaluates SQUARE by parsing the first argument as a double and multiplying it by itself.
 */
using EvdeFen.ODBCm.Engine;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_SQUARE_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='float_expression' desc='The expression of type float.' required='true' />" +
                    "<output desc='The square of the specified float value.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Only a missing argument is rejected. Arguments after the first are ignored.
            if (values.Length < 1) {
                throw CommonUtil.CreateInvalidFormulaException("SQUARE", "You must set one parameter.");
            }

            // The one-element array is GetDouble's output slot.
            double[] d = new double[1];
            bool ok = CustomFormulaUtil.GetDouble(values[0], d);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("SQUARE", values[0]);
            }

            // SQUARE(-3) gives "9". Magnitudes above about 1.34e154 overflow to infinity.
            return "" + (d[0] * d[0]);
        }
    }
}
