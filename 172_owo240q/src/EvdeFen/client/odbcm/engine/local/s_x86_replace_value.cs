/*
 * Evaluates REPLACE(expression, pattern, replacement) by validating the argument count and nulls,
 * then handing the three strings to a shared ReplaceFunction instance.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Web.UI;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_REPLACE_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc =
    "<rsb:info title='REPLACE(string_expression, string_pattern, string_replacement)' "
       + "desc='Replaces all occurrences of a string with another string.'>"
        + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
        + "<input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' />"
        + "<input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/>"
        + "<input name='string_replacement' desc='The replacement string.' req='true'/>"
        + "<output desc='The new string.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // A null array or any count other than three raises an invalid-formula exception.
            if (values == null || values.Length != 3) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set three parameters.");
            }

            // Any null argument yields a null result rather than an exception.
            if (values[0] == null || values[1] == null || values[2] == null)
                return null;

            // Matching and substitution rules, including how an empty pattern is treated, belong
            // to ReplaceFunction.Replace.
            return ReplaceFunction.Replace(values[0], values[1], values[2]);
        }

        /// <summary>
        /// A single static instance is shared by every evaluation of this class.
        /// </summary>
        private static ReplaceFunction ReplaceFunction = new ReplaceFunction();
    }
}
