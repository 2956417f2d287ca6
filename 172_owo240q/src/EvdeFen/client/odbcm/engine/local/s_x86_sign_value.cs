/*
 * Evaluates SIGN by parsing one argument as a double and returning "1", "0" or "-1" as a string.
 */
using EvdeFen.ODBCm.Engine;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_SIGN_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' />" +
                    "<output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            if (values.Length != 1) {
                // Exactly one argument is accepted.
                throw CommonUtil.CreateInvalidFormulaException("SIGN", "You must set one parameter.");
            }

            // The one-element array is GetDouble's output slot.
            double[] d = new double[1];
            bool ok = CustomFormulaUtil.GetDouble(values[0], d);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("SIGN", values[0]);
            }

            // Negative zero compares equal to 0, so -0.0 returns "0".
            if (d[0] == 0) {
                return "0";
            }
            // Any negative value, e.g. -3.5, returns "-1". Everything that is neither zero nor
            // negative falls through to "1".
            if (d[0] < 0) {
                return "-1";
            }
            return "1";
        }
    }
}
