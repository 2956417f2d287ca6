/*
 * Evaluates QUOTENAME by wrapping the first argument in delimiters and doubling the closing
 * delimiter wherever it occurs inside. The first character of the optional second argument picks
 * the delimiter. With no second argument, or with [ or ] as the delimiter, the result is bracketed
 * as [text]. Any other character is used on both sides.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Text;
using System.Transactions;
using System.Windows.Forms;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_QUOTENAME_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = 
                "<rsb:info title='QUOTENAME(character_string [, quote_character])' "
                + "desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'>"
                + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
                + "<input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' />"
                + "<input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' />"
                + "<output desc='The quoted string.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {

            // One or two arguments are allowed; any other count raises an invalid-formula
            // exception.
            if (values.Length < 1) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "At least one parameter is required.");
            }
            else if (values.Length > 2) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set two parameters.");
            }
            // Null, empty, or longer than 128 characters returns null, which keeps the
            // 128-character limit stated in the descriptor.
            if (values[0] == null || values[0].Length <= 0 || values[0].Length > 128) {
                return null;
            }
            String s = values[0];
            char del;
            if (values.Length > 1 && values[1] != null && values[1].Length > 0) {
                // Only the first character of quote_character is used, so a multi-character value
                // is cut to its first character.
                del = values[1][0];
            }
            else {
                del = ']';
            }

            // [ is mapped to ], so either bracket produces [text], with ] as the closing and
            // doubled character.
            if (del == '[') {
                del = ']';
            }

            StringBuilder sb = new StringBuilder();
            if (del == ']') {
                sb.Append('[');
            }
            else {
                sb.Append(del);
            }

            for (int i = 0; i < s.Length; ++i) {
                char c = s[i];
                // Only the closing delimiter is doubled. "a]b" gives "[a]]b]" and a [ inside stays
                // single. With ' as the delimiter, "it's" gives "'it''s'".
                if (c == del) {                    
                    sb.Append(c).Append(c);
                }
                else {
                    sb.Append(c);
                }
            }
            sb.Append(del);

            return sb.ToString();
        }
    }
}
