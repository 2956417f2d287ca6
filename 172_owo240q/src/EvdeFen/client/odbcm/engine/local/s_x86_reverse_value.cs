/*
 * Evaluates REVERSE by reversing the char array of its single argument, passing null through
 * unchanged.
 */
using EvdeFen.ODBCm.Engine;
using System;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_REVERSE_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='REVERSE ( string_expression )' "
                + "desc='Returns the reverse order of the string expression.'>"
                + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
                + "<input name='string_expression' desc='The string.' required='true' />"
                + "<output desc='The reversed string.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Exactly one argument is accepted.
            if (values.Length != 1) {
                throw CommonUtil.CreateInvalidFormulaException("reverse", "You must set one parameter.");
            }
            
            if (values[0] == null) {
                return null;
            }

            // Reversal works on UTF-16 code units: "abc" gives "cba".
            char[] chars = values[0].ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }
}
