/*
 * Formats a number as text with an optional total length, 10 by default, and an optional decimal
 * count. The sign, integer digits, point and fraction all count toward the length. When the
 * integer part does not fit, the result is a run of asterisks as long as the length. The fraction
 * is rounded apart from the integer part, and the small helpers below do the casting, text
 * conversion and rounding for it.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The STR function returns character data converted from numeric data, with an optional total length and number of decimals.
    /// </summary>
    internal class StrFunction : ScalarFunction {
        
        public StrFunction() : 
                base("STR", 16, 1, 3) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            double number = 0;
            ValidateArguments(args);
            try {
                // Any failure while converting the first argument becomes one message asking for a
                // number.
                number = ScalarFunction.Functions.VS(args[0], 0);
            }
            catch (Exception ) {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must provide a number to convert.", new object[0]), new object[0]);
            }
            int length = 10;
            int decimals;
            string sign;
            long whole;
            string digits;
            double fraction;
            int places;
            object result;
            bool check = (args.Length > 1);
            if ((check == true)) {
                // An explicit length replaces the default of 10, and a length of 0 returns null.
                length = -1;
                length = ScalarFunction.Functions.Vi(args[1], 0);
                check = (length >= 0);
                if ((check == false)) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must specify a positive number for the length.", new object[0]), new object[0]);
                }
            }
            check = (length == 0);
            if ((check == true)) {
                result = null;
            }
            else {
                // decimals stays -1 when there is no third argument; the later test decimals > 0
                // treats this like 0, so only the integer part is shown.
                decimals = -1;
                check = (args.Length > 2);
                if ((check == true)) {
                    decimals = ScalarFunction.Functions.Vi(args[2], 0);
                    check = (decimals >= 0);
                    if ((check == false)) {
                        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must provide a positive number for the decimal parameter.", new object[0]), new object[0]);
                    }
                    // Counts above 16 are lowered to 16.
                    check = (decimals <= 16);
                    if ((check == false)) {
                        decimals = 16;
                    }
                }
                sign = "";
                check = (number >= 0);
                if ((check == false)) {
                    sign = "-";
                    number = System.Math.Abs(number);
                    // The minus sign takes one position, so -12.5 with length 4 leaves 3 for the
                    // rest.
                    length = (length - 1);
                }
                // A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
                // the length leaves less room) carries into the integer part; with no or zero decimals, a
                // fraction of .5 or more does. Only the fraction is rounded: Math.Round on the whole
                // number misrounds values such as 123.45 at one place.
                int shown = System.Math.Min(decimals, length - ToText(Truncate(System.Math.Floor(number))).Length - 1);
                if (((decimals <= 0) ? ((number % 1) >= 0.5)
                        : ((shown > 0) && (RoundDigits(System.Math.Min(shown, 15), (number % 1)) >= 1.0)))) {
                    number = (System.Math.Floor(number) + 1.0);
                }
                // whole is the integer part after any carry: 9.96 at one decimal carries to 10 and
                // is shown as "10.0".
                whole = Truncate(System.Math.Floor(number));
                digits = "";
                check = (ToText(whole).Length <= length);
                if ((check == false)) {
                    // When the integer digits exceed the length, asterisks are returned and the
                    // sign is dropped: 12345 with length 3 gives "***".
                    while ((length-- > 0)) {
                        digits = (digits + "*");
                    }
                    result = digits;
                }
                else {
                    digits = ToText(whole);
                    length = (length - digits.Length);
                    // With no decimals requested only the integer digits are returned, so 12.7
                    // with default settings gives "13".
                    check = (decimals>0);
                    if ((check == false)) {
                        result = (sign + digits);
                    }
                    else {
                        // At least two free positions are needed, one for the point and one for a
                        // digit; with fewer, the fraction is left off.
                        check = (length > 1);
                        if ((check == false)) {
                            result = (sign + digits);
                        }
                        else {
                            length = (length - 1);
                            digits = (digits + ".");
                            fraction = (number % 1);
                            // places is the smaller of the room after the point and the requested
                            // decimals, so 3.14159 with length 4 and 3 decimals shows 2 places,
                            // giving "3.14".
                            places = System.Math.Min(length, decimals);
                            fraction = RoundDigits(places, fraction);
                            // Adding 1 keeps leading zeros in the fraction. With fraction .05 and
                            // 2 places, 1.05×100=105, and dropping the first digit gives "05".
                            result = (((sign + digits) 
                                        + ToText(Truncate(System.Math.Round(((fraction + 1) 
                                                * System.Math.Pow(10, places))))).Substring(1, places)));
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// The values passed in are already floored, so the cast only changes the type to long.
        /// </summary>
        private static long Truncate(double value) {
            long result = ((long)(value));
            return result;
        }
        
        private static string ToText(long value) {
            string result = ("" + value);
            return result;
        }
        
        /// <summary>
        /// Math.Round with a digit count rounds ties to the even digit, so 0.125 at two places
        /// gives 0.12.
        /// </summary>
        private static double RoundDigits(int decimals, double value) {
            double result = System.Math.Round(value, decimals);
            return result;
        }
    }
}
