/*
 * Evaluates RADIANS by parsing the first argument as a double and returning
 * CustomFormulaUtil.ToRadians of it as a string.
 */
using EvdeFen.ODBCm.Engine;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_RADIANS_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' />" +
                    "<output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Only a missing argument is rejected. Arguments after the first are ignored.
            if (values.Length < 1) {
                throw CommonUtil.CreateInvalidFormulaException("RADIANS", "You must set one parameter.");
            }

            // The one-element array is GetDouble's output slot. The parsed value is read from
            // d[0].
            double[] d = new double[1];
            bool ok = CustomFormulaUtil.GetDouble(values[0], d);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("RADIANS", values[0]);
            }

            // The conversion itself is delegated to ToRadians. The double is formatted through
            // default string concatenation.
            return "" + CustomFormulaUtil.ToRadians(d[0]);
        }
    }
}
