/*
 * Implements STR, turning a number into text of a given total length with a given number of
 * decimals. Yi validates one to three arguments: length defaults to 10, and decimals are optional
 * and capped at 16. It strips and remembers the sign and rounds the fraction with carry into the
 * integer part. It then returns asterisks when the integer part is too wide, or else the sign, the
 * integer part and as many decimals as the remaining length allows.
 */
using System;

namespace dorvaTor {
    class UUg : AB, Al {
        public string YB() {
            string info = "<rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></rsb:info>";
            return info;
        }



        public override string Yi(string[] values) {
            double num = 0;
            if (values.Length < 1) {
                throw PJ.p("STR", "You must set one parameter.");
            }

            if (values.Length > 3) {
                throw PJ.p("STR", "You can set at most three parameters.");
            }

            try {
                num = double.Parse(values[0]);
            } catch (Exception ex) {
                throw PJ.p("STR", "You must provide a number to convert.");
            }

            // Length 10 applies only when no second argument is given; an unparsable second
            // argument stays -1 and is rejected.
            int num2 = 10;
            if (values.Length > 1) {
                num2 = -1;
                try {
                    num2 = int.Parse(values[1]);
                } catch (Exception ex) {
                }

                if (num2 < 0) {
                    throw PJ.p("STR", "You must specify a positive number for the length.");
                }
            }

            // A length of 0 returns null before any formatting.
            if (num2 == 0) {
                return null;
            }

            int num3 = -1;
            if (values.Length > 2) {
                try {
                    num3 = int.Parse(values[2]);
                } catch (Exception ex) {
                }

                if (num3 < 0) {
                    throw PJ.p("STR", "You must provide a positive number for the decimal parameter.");
                }

                if (num3 > 16) {
                    num3 = 16;
                }
            }

            string text = "";
            // The minus sign counts toward the length, so -2.5 at length 4 with one decimal leaves
            // 3 characters and gives "-2.5".
            if (num < 0) {
                text = "-";
                num = Math.Abs(num);
                num2--;
            }

            // A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
            // the length leaves less room) carries into the integer part. Only the fraction is
            // rounded: Math.Round on the whole number misrounds values such as 123.45 at one place.
            int num7 = Math.Min(num3, num2 - ToStr((long)Math.Floor(num)).Length - 1);
            if (num7 > 0 && Round(num % 1, Math.Min(num7, 15)) >= 1.0) {
                num = Math.Floor(num) + 1.0;
            }
            // After a carry the fraction is 0, so 9.96 at length 4 with one decimal becomes
            // integer part 10 and prints "10.0".
            long num4 = (long)Math.Floor(num);
            string text2 = "";
            // When the integer part does not fit, the output is length asterisks, so 12345 at
            // length 3 gives "***".
            if (ToStr(num4).Length > num2) {
                while (num2-- > 0) {
                    text2 += "*";
                }

                return text2;
            } else {
                text2 = ToStr(num4);
                num2 -= text2.Length;
                // Without a decimals argument num3 is -1, so STR(123.45) gives "123"; the point is
                // also skipped unless at least two characters remain.
                if (num3 <= 0 || num2 <= 1) {
                    return text + text2;
                }

                num2--;
                text2 += ".";
                double num5 = num % 1;
                // Decimals are limited by the room left after the point: STR(123.45, 6, 1) has 2
                // characters left, so one decimal is shown and it gives "123.5".
                int num6 = Math.Min(num2, num3);
                num5 = Round(num5, num6);
                // Adding 1 before scaling keeps leading zeros, and Substring(1) then removes the
                // "1". For example, 0.05 at 2 places gives 105, then "05".
                return text + text2 + ToStr(ToLong(Math.Round((num5 + 1) * Math.Pow(10.0, num6)))).Substring(1, num6);
            }
        }

        private static long ToLong(double d) {
            return (long)d;
        }

        private static string ToStr(long l) {
            return l + "";
        }

        /// <summary>
        /// Math.Round without a mode argument rounds exact midpoints to even.
        /// </summary>
        private static double Round(double d, int decimalPlaces) {
            return Math.Round(d, decimalPlaces);
        }
    }
}
