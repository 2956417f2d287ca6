/*
 * Evaluates POWER(x, y) by parsing both arguments to doubles with CustomFormulaUtil.GetDouble and
 * returning Math.Pow of them as a string.
 */
using EvdeFen.ODBCm.Engine;
using System;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_POWER_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                    "<input name='float_expression' desc='The float expression.' required='true' />" +
                    "<input name='y' desc='The power to raise float_expression to.' required='true' />" +
                    "<output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Exactly two arguments are accepted.
            if (values.Length != 2) {
                throw CommonUtil.CreateInvalidFormulaException("POWER", "Two parameters are required.");
            }

            // The one-element array is GetDouble's output slot. It is reused for both arguments,
            // so the base is copied into a before the second parse overwrites d[0].
            double[] d = new double[1];
            
            bool ok = CustomFormulaUtil.GetDouble(values[0], d);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("POWER", values[0]);
            }
            
            double a = d[0];
            
            ok = CustomFormulaUtil.GetDouble(values[1], d);
            if (!ok) {
                CustomFormulaUtil.InvalidNumber("POWER", values[1]);
            }
            
            double e = d[0];
            // Math.Pow follows IEEE rules: POWER(2, -1) gives 0.5, and a negative base with a
            // fractional exponent, such as POWER(-8, 0.5), gives NaN.
            return "" + Math.Pow(a, e);
        }
    }
}
