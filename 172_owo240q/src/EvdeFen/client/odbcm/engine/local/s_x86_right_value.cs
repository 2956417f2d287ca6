/*
 * Evaluates RIGHT(s, n) by returning the last n characters of s, or all of s when n is at least
 * its length.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Web.UI;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_RIGHT_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='RIGHT ( character_expression , integer_expression )'" +
                " desc='Returns the right part of the string with the specified number of characters.'>"
                + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
                + "<input name='character_expression' desc='The character expression.' required='true' />"
                + "<input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' />"
                + "<output desc='The substring.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            if (values.Length != 2) {
                throw CommonUtil.CreateInvalidFormulaException("right", "You must set two parameters.");
            }
            
            // A null string returns null before the count is parsed.
            if (values[0] == null) {
                return null;
            }

            String s = values[0];
            // -1 acts as a sentinel: a null or unparsable count leaves it in place, so the check
            // below rejects it together with negative input.
            int a = -1;
            
            try {
                a = Int32.Parse(values[1]);
            }
            catch (Exception) {
            }

            // Zero passes the check and returns "".
            if (a < 0) {
                throw CommonUtil.CreateInvalidFormulaException("right", "You must provide a positive number for the characters to count.");
            }
            // Math.Max clamps the start index: ("abc", 2) uses Substring(1) and gives "bc", while
            // ("abc", 5) uses Substring(0) and gives "abc".
            return s.Substring(Math.Max(0, s.Length - a));
        }
    }
}
