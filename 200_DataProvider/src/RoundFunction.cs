/*
 * Rounds or truncates a number to a digit count that may be negative, using double arithmetic.
 * Evaluate reads the written scale of the input text, the digit count and the truncate flag. It
 * then passes the value to RoundToDigits or TruncateToDigits. Both scale by a power of ten and
 * work on the absolute value, so halves and cut-offs behave the same on either side of zero.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The ROUND function rounds a number to a specified number of digits. A nonzero third argument truncates instead of rounding.
    /// </summary>
    internal class RoundFunction : ScalarFunction {
        
        public RoundFunction() : 
                base("ROUND", 8, 1, 3) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            int dotIndex;
            int scale;
            double number;
            int digits;
            bool truncate;
            int mode;
            double rounded;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], null);
                // When the text has a '.', scale is set from what follows it; with no '.', scale
                // stays 0 and the first rounding is to a whole number.
                dotIndex = text.IndexOf('.');
                scale = 0;
                check = (dotIndex != -1);
                if ((check == true)) {
                    scale = StringSlicer.j(text, (dotIndex+1)).Length;
                }
                number = ScalarFunction.Functions.VS(args[0], 0);
                digits = 0;
                check = (args.Length > 1);
                if ((check == true)) {
                    // Without a second argument digits stays 0, so the value is rounded to a whole
                    // number.
                    digits = ScalarFunction.Functions.Vi(args[1], 0);
                }
                truncate = false;
                check = (args.Length > 2);
                if ((check == true)) {
                    // Any nonzero mode, positive or negative, selects truncation.
                    mode = ScalarFunction.Functions.Vi(args[2], 0);
                    check = (mode != 0);
                    if ((check == true)) {
                        truncate = true;
                    }
                }
                // Rounding to the input's own scale before the real rounding means, for example,
                // 2.675 is treated as exactly 2.675. Exponent text such as 1E-05 skips this step.
                rounded = (text.IndexOfAny(new char[] { 'E', 'e' }) > -1) ? number : RoundToDigits(scale, number);
                check = (truncate == true);
                if ((check == true)) {
                    rounded = TruncateToDigits(digits, rounded);
                }
                else {
                    rounded = RoundToDigits(digits, rounded);
                }
                result = rounded;
            }
            return result;
        }
        
        private double RoundToDigits(int digits, double value) {
            double factor;
            double scaled;
            double result;
            // For digits 0 the value is rounded directly, so 2.5 gives 3 and -2.5 gives -3.
            bool check = (digits == 0);
            if ((check == true)) {
                result = this.RoundHalfAwayFromZero(value);
            }
            else {
                check = (digits > 0);
                if ((check == true)) {
                    factor = System.Math.Pow(10, digits);
                    result = (this.RoundHalfAwayFromZero((value * factor)) / factor);
                }
                else {
                    // A negative digit count gives a factor below 1: at -1, 1234 becomes 123.4,
                    // which rounds to 123 and divides back to 1230.
                    factor = System.Math.Pow(10, digits);
                    scaled = (value * factor);
                    // A scaled value in [0.5, 1), such as 60 at -2 giving 0.6, would round up to
                    // 100, a place above the input's own magnitude, so it raises an error.
                    check = ((scaled<1) 
                                && (scaled>=0.5));
                    if ((check == true)) {
                        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
                    }
                    result = (this.RoundHalfAwayFromZero(scaled) / factor);
                }
            }
            return result;
        }
        
        private double RoundHalfAwayFromZero(double value) {
            int sign = ((value<0) 
                        ? -1 : 1);
            value = System.Math.Abs(value);
            // Adding 0.5 to the absolute value and flooring it rounds halves away from zero: 0.49
            // gives 0 and 1.5 gives 2.
            double result = (sign * System.Math.Floor((value + 0.5)));
            return result;
        }
        
        /// <summary>
        /// Truncation cuts toward zero by taking the absolute value, flooring it and restoring the
        /// sign, so -2.7 at 0 digits gives -2.
        /// </summary>
        private double TruncateToDigits(int digits, double value) {
            int sign = ((value<0) 
                        ? -1 : 1);
            value = System.Math.Abs(value);
            double factor;
            double result;
            bool check = (digits == 0);
            if ((check == true)) {
                result = (sign * System.Math.Floor(value));
            }
            else {
                check = (digits > 0);
                if ((check == true)) {
                    factor = System.Math.Pow(10, digits);
                    result = (((sign * System.Math.Floor((value * factor))) 
                                / factor));
                }
                else {
                    // For negative digits the value is divided by 10 raised to the absolute count,
                    // floored and multiplied back, so 1299 at -2 gives 1200.
                    factor = System.Math.Pow(10, System.Math.Abs(digits));
                    result = ((sign * System.Math.Floor((value / factor))) 
                                * factor);
                }
            }
            return result;
        }
    }
}
