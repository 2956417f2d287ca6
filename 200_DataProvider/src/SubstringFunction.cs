/*
 * Extracts part of a text from a 1-based start. A start below 1 is moved to the first character,
 * the end is capped at the text length, and with no length argument the rest of the text from the
 * start is taken.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The SUBSTRING function returns a substring of the specified string beginning at the specified 1-based starting point for the specified length.
    /// </summary>
    internal class SubstringFunction : ScalarFunction {
        
        public SubstringFunction() : 
                base("SUBSTRING", 16, 2, 3) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            int start;
            int length;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], null);
                start = -1;
                start = (ScalarFunction.Functions.Vi(args[1], 0) - 1);
                check = (start >= 0);
                if ((check == false)) {
                    // A start of 0 or below moves to index 0 without shortening the length, so
                    // start 0 with length 2 on "abcd" ends at index 2.
                    start = 0;
                }
                check = (start < text.Length);
                if ((check == false)) {
                    // A start past the end returns an empty string before the length is read, so a
                    // negative length is not checked in that case.
                    result = "";
                }
                else {
                    length = (text.Length - start);
                    check = (args.Length > 2);
                    if ((check == true)) {
                        length = ScalarFunction.Functions.Vi(args[2], 0);
                    }
                    check = (length >= 0);
                    if ((check == false)) {
                        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must specify a positive number for the length.", new object[0]), new object[0]);
                    }
                    // Math.Min keeps the end within the text, so length 100 on "abc" from start 1
                    // stops at index 3.
                    result = StringSlicer.g(text, start, System.Math.Min(text.Length, (start + length)));
                }
            }
            return result;
        }
    }
}
