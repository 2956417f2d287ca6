namespace DataProvider {
    
    
    /// <summary>
    /// The STARTSWITH function determines whether or not a given string begins with the given argument. The comparison is case-insensitive.
    /// </summary>
    internal class StartsWithFunction : ScalarFunction {
        
        public StartsWithFunction() : 
                base("STARTSWITH", 11, 2, 2) {
        }
        
        /// <summary>
        /// Returns 1 or 0, not a boolean. A flagged argument on either side gives 0, not NULL.
        /// </summary>
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            string prefix;
            object result;
            bool check = ((IsTrueValue(args[0]) == false) 
                        && (IsTrueValue(args[1]) == false));
            if ((check == false)) {
                result = 0;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], "");
                prefix = ScalarFunction.Functions.VN(args[1], "");
                // Comparison uses the current culture, so results may differ between machines with
                // other culture settings.
                result = (text.StartsWith(prefix, System.StringComparison.CurrentCultureIgnoreCase) ? 1 : 0);
            }
            return result;
        }
    }
}
