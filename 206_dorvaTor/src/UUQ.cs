/*
 * Implements SUBSTRING with a 1-based start. Yi needs a non-null array of exactly three arguments
 * and returns null for a null string. Otherwise it clamps the start and end, then hands the
 * string, a 0-based start and an end position to UlQ.I.
 */
using System;

namespace dorvaTor {
    class UUQ : AB, Al {
        public string YB() {
            string info = "<rsb:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></rsb:info>";
            return info;
        }


        public override string Yi(string[] values) {
            if (values != null && values.Length == 3) {
                string result;
                if (values[0] == null) {
                    result = null;
                } else {
                    string str = values[0];

                    int num = -1;
                    try {
                        // A start that fails to parse stays at -1 and, like any start of 1 or
                        // less, is clamped to index 0 below.
                        num = int.Parse(values[1]) - 1;
                    } catch (Exception e) {
                    }

                    if (num < 0) {
                        num = 0;
                    }

                    // A start past the end returns "" before the length is read, so "abc" with
                    // start 5 gives "" even when the length is invalid.
                    if (num >= str.Length) {
                        result = "";
                    } else {
                        int num3 = -1;
                        try {
                            num3 = int.Parse(values[2]);
                        } catch (Exception e) {
                        }

                        if (num3 < 0) {
                            throw PJ.p(Uni.fM(this), "You must specify a positive number for the length.");
                        }

                        // The end is capped at the string length: for "abcdef", start 2 and length
                        // 10, this passes start 1 and end 6.
                        result = UlQ.I(str, num, Math.Min(str.Length, num + num3));
                    }
                }


                return result;
            }

            throw PJ.p(Uni.fM(this), "You must set three parameters.");
        }
    }
}
