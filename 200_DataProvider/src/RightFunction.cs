/*
 * Returns the last count characters of the text. A negative count raises a function error, and
 * null comes back when IsTrueValue reports true for either argument.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The RIGHT function returns the given number of characters from the right end of a string.
    /// </summary>
    internal class RightFunction : ScalarFunction {
        
        public RightFunction() : 
                base("RIGHT", 16, 2, 2) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            int count;
            object result;
            bool check = ((IsTrueValue(args[0]) == false) 
                        && (IsTrueValue(args[1]) == false));
            if ((check == false)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], null);
                count = -1;
                count = ScalarFunction.Functions.Vi(args[1], 0);
                // Zero passes this check.
                check = (count >= 0);
                if ((check == false)) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must provide a positive number for the characters to count.", new object[0]), new object[0]);
                }
                // Math.Max keeps the start at 0 or above, so a count larger than the text, such as
                // 10 for "abc", gives a start of 0 and an end of 3.
                result = StringSlicer.g(text, System.Math.Max(0, (text.Length - count)), text.Length);
            }
            return result;
        }
    }
}
