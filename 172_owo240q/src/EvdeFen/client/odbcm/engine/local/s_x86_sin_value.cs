/*
 * Evaluates SIN by parsing one argument as an angle in radians and returning Math.Sin of it as a
 * string.
 */
using EvdeFen.ODBCm.Engine;
using System;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_SIN_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' />" +
                    "<output desc='The trigonometric sine.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Exactly one argument is accepted.
            if (values.Length != 1) {
                throw CommonUtil.CreateInvalidFormulaException("SIN", "You must set one parameter.");
            }

            // The one-element array is GetDouble's output slot.
            double[] d = new double[1];
            bool ok = CustomFormulaUtil.GetDouble(values[0], d);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("SIN", values[0]);
            }

            // The angle is taken in radians: SIN(0) gives "0". An infinite input makes Math.Sin
            // return NaN.
            return "" + Math.Sin(d[0]);
        }
    }
}
