namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The STRTODATE function parses a date from a character string using the given format. Returns NULL when the string cannot be parsed.
    /// </summary>
    internal class StrToDateFunction : ScalarFunction {
        
        public StrToDateFunction() : 
                base("STRTODATE", 6, 2, 2) {
        }
        
        /// <summary>
        /// Any failure to parse the text with the format gives NULL instead of an error.
        /// </summary>
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            string format;
            DateTimeParser date;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], "");
                // A flagged format is not checked, so it reaches DateTimeParser.T as its text
                // form.
                format = ScalarFunction.Functions.VN(args[1], "");
                try {
                    date = DateTimeParser.T(text, format);
                    result = date;
                }
                catch (Exception ) {
                    result = null;
                }
            }
            return result;
        }
    }
}
