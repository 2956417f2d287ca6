/*
 * Replaces a run of characters in a text with another text at a 0-based start, after converting
 * the 1-based start argument. Conversion failures on start or length raise specific function
 * errors. A start outside the text or a negative length gives null.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The STUFF function deletes a given number of characters from a string at a 1-based start position and inserts another string there.
    /// </summary>
    internal class StuffFunction : ScalarFunction {
        
        public StuffFunction() : 
                base("STUFF", 16, 4, 4) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            string insert;
            int start;
            int length;
            Exception error;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], null);
                // The insert argument is not tested with IsTrueValue.
                insert = ScalarFunction.Functions.VN(args[3], null);
                try {
                    // The 1-based start is turned into a 0-based one here, so 1 means the first
                    // character.
                    start = ScalarFunction.Functions.Vi(args[1], 0) - 1;
                }
                catch (Exception ex) {
                    error = ex;
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must specify an integer for the start position.", new object[0]), new object[0]);
                }
                try {
                    length = ScalarFunction.Functions.Vi(args[2], 0);
                }
                catch (Exception ex) {
                    error = ex;
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must specify an integer for the length.", new object[0]), new object[0]);
                }
                // A start past the text is rejected: for "abc", start 4 gives null, while start 3
                // with length 5 is accepted.
                check = ((start >= 0) 
                            && ((start < text.Length) && !(length < 0)));
                if ((check == false)) {
                    result = null;
                }
                else {
                    // Math.Min caps the end at the text length, so for "abc" with start 3 and
                    // length 5 the end is 3 and not 7.
                    result = ((StringSlicer.g(text, 0, start) 
                                + (insert + StringSlicer.j(text, System.Math.Min(text.Length, (start + length))))));
                }
            }
            return result;
        }
    }
}
