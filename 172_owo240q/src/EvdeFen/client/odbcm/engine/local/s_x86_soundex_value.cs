/*
 * Computes a four-character Soundex code from the uppercased input: the first character is kept as
 * is, up to three digit codes follow for later consonants, and zeros pad the end. Null or empty
 * input gives "0000".
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Web.UI;


namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_SOUNDEX_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc =
    "<rsb:info title='SOUNDEX(character_expression)' "
        + "desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'>"
        + "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />"
        + "<input name='character_expression' desc='The alphanumeric expression of character data.' req=true />"
        + "<output desc='The four-character Soundex code.'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            if (values.Length != 1) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set one parameter.");
            }
            if (values[0] == null) {
                return "0000";
            }

            if (values[0] == null || values[0].Length == 0) {
                return "0000";
            }
            // ToUpper uses the current culture. The uppercased string is written back into the
            // caller's array.
            values[0] = values[0].ToUpper();

            // The first character is kept even when it is not a letter, e.g. "1ab" starts with
            // "1".
            String retVal = "" + values[0][0];

            String prev = "";
            // The loop starts at i = 0 so the first letter's code is computed to seed prev and
            // then removed.
            for (int i = 0; i < values[0].Length; i++) {
                if (retVal.Length >= 4) {
                    break;
                }

                char c = values[0][i];
                // len is the length before this character's code, so the new digit can be read
                // back and undone.
                int len = retVal.Length;
                // Vowels, H, W, Y and non-letters add nothing. Adjacent equal codes are merged (H
                // and W do not separate them) and the first letter's own code is dropped, so "BBB"
                // gives "B000".
                switch (c) {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        retVal += '1';
                        break;

                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        retVal += '2';
                        break;

                    case 'D':
                    case 'T':
                        // Appending an int to a string concatenates its digit, so this adds "3"
                        // just as '3' would.
                        retVal += 3;
                        break;

                    case 'L':
                        retVal += 4;
                        break;

                    case 'M':
                    case 'N':
                        retVal += 5;
                        break;

                    case 'R':
                        retVal += 6;
                        break;

                }
                String digit = retVal.Substring(len);
                // "Robert" traces as R, then b→1, r→6, t→3, giving "R163". The vowels between them
                // reset prev, so codes separated by a vowel are kept.
                if (digit.Length > 0 && (i == 0 || digit == prev)) {
                    retVal = retVal.Substring(0, len);
                }
                // H and W leave prev as it was: in "Ashcraft", the c after "sh" repeats s's 2 and
                // is dropped, giving "A261".
                if (c != 'H' && c != 'W') {
                    prev = digit;
                }
            }

            // Short results are padded, e.g. "Lee" gives "L000".
            while (retVal.Length < 4) {
                retVal += '0';
            }

            return retVal;
        }
    }
}
