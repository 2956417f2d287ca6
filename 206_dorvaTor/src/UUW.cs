/*
 * Implements STUFF: Yi takes exactly four arguments, deletes length characters from the string at
 * a 1-based start and inserts the replacement there. Start and length must parse as integers, or
 * an error is thrown. A null string, a start outside the string or a negative length gives null.
 */
using System;

namespace dorvaTor {
    class UUW : AB, Al {
        internal static byte[] W;


        public string YB() {
            string info = "<rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></rsb:info>";
            return info;
        }

        public override string Yi(string[] values) {
            if (values == null || values.Length != 4) {
                throw PJ.p(Uni.fM(this), "You must set four parameters.");
            }

            string result;
            if (values[0] == null) {
                result = null;
            } else {
                string str = values[0];
                string str2 = values[3];

                int num;
                try {
                    // The 1-based start becomes a 0-based index, so start 1 edits from the first
                    // character.
                    num = int.Parse(values[1]) - 1;
                } catch (Exception e) {
                    throw PJ.p(Uni.fM(this), "You must specify an integer for the start position.");
                }

                int num3;
                try {
                    num3 = int.Parse(values[2]);
                } catch (Exception e) {
                    throw PJ.p(Uni.fM(this), "You must specify an integer for the length.");
                }

                // Start must land on an existing character: for "abc", start 4 gives index 3 and
                // returns null. A length of 0 is allowed and only inserts.
                if (num < 0 || num >= str.Length || num3 < 0) {
                    result = null;
                } else {
                    // The tail is cut at the string length, so an overlong length deletes to the
                    // end. "abcdef", 2, 3, "XY" gives "a" + "XY" + "ef" = "aXYef". A null
                    // replacement concatenates as empty, so it only deletes.
                    result = str.Substring(0, num) + str2 + str.Substring(Math.Min(str.Length, num + num3));
                }
            }


            return result;
        }
    }
}
