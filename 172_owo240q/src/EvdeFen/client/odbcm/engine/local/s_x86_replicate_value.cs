/*
 * Evaluates REPLICATE by parsing the count with Int32.Parse and appending the string that many
 * times to a StringBuilder. ROUND in this namespace also calls it to build its "0.000"-style
 * format masks.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Text;
using System.Web.UI;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_REPLICATE_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = 
                "<rsb:info title='REPLICATE ( string_expression ,integer_expression ) ' " +
                    "desc='Repeats the string value the specified number of times.'>" +
                    "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                    "<input name='string_expression' desc='The string to replicate.' req='true' />" +
                    "<input name='integer_expression' desc='The repeat count.' req='true' />" +
                    "<output desc='The replicated string.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {

            if (values.Length != 2) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set two parameters.");
            }
            
            // A null string returns "" before the count is parsed, so a bad count is not reported
            // in that case.
            if (values[0] == null) {
                return "";
            }

            int i = 0;
            try {
                // A null, non-numeric or out-of-range count makes Parse throw, and that is turned
                // into an invalid-formula exception.
                i = Int32.Parse(values[1]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException("replicate", "You must provide a positive number for the repeat count.");
            }

            // A zero or negative count returns null, not "".
            if (i < 1) {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            String s = values[0];
            // i counts down to zero, so ("ab", 3) appends three times and gives "ababab".
            for (; i > 0; i--) {
                sb.Append(s);
            }

            return sb.ToString();
        }
    }
}
