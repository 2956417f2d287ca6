/*
 * Turns an integer code into a one-character string, returning null for codes outside 0 to 65535.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The NCHAR function returns the Unicode character with the given code.
    /// </summary>
    internal class NcharFunction : ScalarFunction {
        
        public NcharFunction() : 
                base("NCHAR", 16, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            int code;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                // When IsTrueValue reports true, the result is a string holding the single
                // character with code 0, not null.
                result = ('\0' + "");
            }
            else {
                // The -1 passed here lies outside the range checked below, so if it comes back the
                // result is null.
                code = ScalarFunction.Functions.Vi(args[0], -1);
                check = ((code>=0) 
                            && (code<=65535));
                if ((check == false)) {
                    result = null;
                }
                else {
                    result = (((char)code) 
                                + "");
                }
            }
            return result;
        }
    }
}
