/*
 * Evaluates SPACE(n) by building a string of n spaces in a loop.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Windows.Forms;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_SPACE_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc =
                "<rsb:info title='SPACE(repeatcount)' " +
                    "desc='Returns the string that consists of repeated spaces.'>" +
                    "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                    "<input name='repeatcount' desc='The number of spaces.' required='true' />" +
                    "<output desc='The string of spaces.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            if (values.Length != 1) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set one parameter.");
            }
            
            // A null count returns "".
            if (values[0] == null) {
                return "";
            }

            // a starts at 0 and the catch is empty, so an unparsable count yields "" instead of an
            // error.
            int a = 0;
            try {
                a = Int32.Parse(values[0]);
            }
            catch (Exception) {
            }

            string ret = "";
            // A zero or negative count skips the loop and gives "". Each pass creates a new
            // string, so 3 gives "   ".
            for (; a > 0; a--) {
                ret = ret + " ";
            }
            return ret;
        }
    }
}
