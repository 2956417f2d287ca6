/*
 * Evaluates SQRT by parsing the first argument as a double and returning Math.Sqrt of it as a
 * string.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Web.UI;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_SQRT_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='float_expression' desc='The expression of type float.' required='true' />" +
                    "<output desc='The square root of the specified float expression.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Only a missing argument is rejected. Arguments after the first are ignored.
            if (values.Length < 1) {
                throw CommonUtil.CreateInvalidFormulaException("SQRT", "You must set one parameter.");
            }

            // The one-element array is GetDouble's output slot.
            double[] d = new double[1];
            bool ok = CustomFormulaUtil.GetDouble(values[0], d);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("SQRT", values[0]);
            }

            // SQRT(9) gives "3". A negative input such as -4 makes Math.Sqrt return NaN.
            return "" + Math.Sqrt(d[0]);
        }
    }
}
