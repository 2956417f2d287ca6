/*
 * Evaluates PI() by rejecting any argument and returning Math.PI as a string.
 */
using EvdeFen.ODBCm.Engine;
using System;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_PI_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='PI ( )' desc='Returns the constant value of pi.'>" +
                "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
            "<output desc='The constant value of pi.' xs:type='double'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Any argument at all raises an invalid-formula exception.
            if (values.Length != 0) {
                throw CommonUtil.CreateInvalidFormulaException("PI", "No parameters are accepted.");
            }

            // Concatenating with "" formats the double through its default ToString, which uses
            // the current culture.
            return "" + Math.PI;
        }
    }
}
