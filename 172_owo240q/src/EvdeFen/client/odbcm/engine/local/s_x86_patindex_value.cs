/*
 * Evaluates PATINDEX by turning the SQL-style pattern in the first argument into a .NET regular
 * expression and matching it against the second argument. A leading or trailing % sets the
 * anchoring. The result is the 1-based position of the first match as a string, "0" when nothing
 * matches or when the pattern has no % at either end, and null for a null or empty pattern.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Text;
using System.Web.UI;

using System.Text.RegularExpressions;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_PATINDEX_VALUE : CustomFormulaValue {
        /// <summary>
        /// Returns the XML descriptor that lists the function's title, its two inputs and its int
        /// output.
        /// </summary>
        public string GetSignature() {
            string desc = "<rsb:info title='PATINDEX(pattern, expression)' " +
                "desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'>" +
                    "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                    "<input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/>" +
                    "<input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/>" +
                    "<output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // A null or empty pattern returns null before the expression in values[1] is read.
            if (values[0] == null || values[0].Length <= 0) {
                return null;
            }

            String e = values[0];
            bool ss = false;
            bool ee = false;

            if (e.StartsWith("%")) {
                ss = true;
            }
            if (e.EndsWith("%")) {
                ee = true;
            }

            if (ss && ee) {
                // A % at both ends leaves the regex unanchored, e.g. "%ab%" becomes "ab". A lone
                // "%" counts as both ends and becomes "", which matches at index 0 and returns
                // "1".
                e = e.Length > 1 ? e.Substring(1, e.Length - 2) : "";
            }
            else if (ss && !ee) {
                // With only a leading %, the match must end at the end of the expression, e.g.
                // "%ab" becomes "ab$".
                e = e.Substring(1) + "$";
            }
            else if (!ss && ee) {
                // With only a trailing %, the match must start at the start of the expression,
                // e.g. "ab%" becomes "^ab".
                e = "^" + e.Substring(0, e.Length - 1);
            }
            else {
                // A pattern with no % at either end skips matching and reports "0".
                return "0";
            }

            StringBuilder sb = new StringBuilder();
            bool inSet = false;
            for (int i = 0; i < e.Length; ++i) {
                char c = e[i];
                if (inSet) {
                    sb.Append(c);
                    // inSet stays true until the closing ] has itself been appended, so every
                    // character inside a set is copied unescaped.
                    inSet = c != ']';
                }
                else if (c == '_') {
                    // Each _ becomes ".", so it matches exactly one character. The added anchors
                    // and "[...]" sets are copied as they are; other characters are escaped.
                    sb.Append(".");
                }
                else if (c == '[' || (i == 0 && !ss) || (i == e.Length - 1 && !ee)) {
                    sb.Append(c);
                    inSet = c == '[';
                }
                else {
                    sb.Append(Regex.Escape(c.ToString()));
                }
            }
            e = sb.ToString();
            // Singleline lets the "." made from _ also match a newline.
            Regex r = new Regex(e, RegexOptions.Singleline);
            Match m = r.Match(values[1]);
            if (m.Success) {
                // Match.Index is 0-based, so one is added: "^ab" against "abc" matches at index 0
                // and returns "1".
                return "" + (m.Index + 1);
            }
            return "0";
        }
    }
}
