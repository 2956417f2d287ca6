/*
 * Evaluates STUFF(s, start, length, r): it deletes length characters of s beginning at the 1-based
 * start and inserts r in their place. Start and length are parsed with Int32.Parse, and a
 * non-integer raises an invalid-formula exception. A start outside s or a negative length returns
 * null instead.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Web.UI;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_STUFF_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc = "<rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)'" +
                " desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'>"
                + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
                + "<input name='character_expression' desc='The string expression.' req='true' />"
                + "<input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' />"
                + "<input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' />"
                + "<input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' />"
                + "<output desc='The new string.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // A null array or any count other than four raises an invalid-formula exception.
            if (values == null || values.Length != 4) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set four parameters.");
            }
            // A null source string returns null before start and length are parsed.
            if (values[0] == null) {
                return null;
            }
            String s = values[0];
            // r may be null; string concatenation treats null as "", so the characters are then
            // only deleted.
            String r = values[3];
            int start;
            try {
                // Subtracting 1 turns the 1-based start into a 0-based index.
                start = Int32.Parse(values[1]) - 1;
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must specify an integer for the start position.");
            }

            int length;
            try {
                length = Int32.Parse(values[2]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must specify an integer for the length.");
            }

            // The 0-based start must fall inside s, so an empty s always returns null.
            if (start < 0 || start >= s.Length || length < 0) {
                return null;
            }

            // Math.Min clamps the end of the deleted span: ("abcdef", 2, 3, "XY") gives "a" + "XY"
            // + "ef" = "aXYef". With length 10 the tail is empty, giving "aXY".
            return s.Substring(0, start) + r + s.Substring(Math.Min(s.Length, start + length));
        }
    }
}
