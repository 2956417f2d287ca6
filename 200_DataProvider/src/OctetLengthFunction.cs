/*
 * Counts the UTF-8 bytes of the argument's text and returns null when IsTrueValue reports true.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The OCTET_LENGTH function returns the length of the specified string, in bytes.
    /// </summary>
    internal class OctetLengthFunction : ScalarFunction {
        
        public OctetLengthFunction() : 
                base("OCTET_LENGTH", 11, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], "");
                try {
                    // UTF-8 counts multi-byte characters in full, so "abc" gives 3 and "é" gives
                    // 2.
                    result = System.Text.Encoding.UTF8.GetByteCount(text);
                }
                catch (System.Exception ) {
                    // A failure while counting is reported as a conversion of the argument's
                    // runtime type to BINARY.
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("It doesn\u0027t support to convert the \u0027{0}\u0027 to \u0027{1}\u0027.", new object[] {
                                    args[0].GetType().ToString(),
                                    "BINARY"}), new object[0]);
                }
            }
            return result;
        }
    }
}
