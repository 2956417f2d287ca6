namespace DataProvider {
    
    
    /// <summary>
    /// The STRING_COMPARE function compares two strings. Returns -1 if lhs is less, 0 if lhs and rhs are equal and 1 if lhs is greater. An optional third argument makes the comparison case-insensitive.
    /// </summary>
    internal class StringCompareFunction : ScalarFunction {
        internal static char[] TrimChars;
        
        public StringCompareFunction() : 
                base("STRING_COMPARE", 11, 2, 3) {
        }
        
        /// <summary>
        /// The argument count is validated, and a third argument is converted to string before
        /// it is read as a flag.
        /// </summary>
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            bool ignoreCase = false;
            object result;
            bool check = (args.Length > 2);
            if ((check == true)) {
                ignoreCase = StringUtil.tX(ScalarFunction.Functions.VN(args[2], null), false);
            }
            // A flagged value sorts before any other value. Two flagged values compare equal.
            check = ((IsTrueValue(args[0]) == false) 
                        && (IsTrueValue(args[1]) == true));
            if ((check == true)) {
                result = 1;
            }
            else {
                check = ((IsTrueValue(args[0]) == true) 
                            && (IsTrueValue(args[1]) == false));
                if ((check == true)) {
                    result = -1;
                }
                else {
                    check = ((IsTrueValue(args[0]) == true) 
                                && (IsTrueValue(args[1]) == true));
                    if ((check == true)) {
                        result = 0;
                    }
                    else {
                        check = (ignoreCase == false);
                        if ((check == false)) {
                            // Passes true to StringUtil.tb when ignoreCase is set, and false
                            // otherwise.
                            result = StringUtil.tb(ScalarFunction.Functions.VN(args[0], ""), ScalarFunction.Functions.VN(args[1], ""), true);
                        }
                        else {
                            result = StringUtil.tb(ScalarFunction.Functions.VN(args[0], ""), ScalarFunction.Functions.VN(args[1], ""), false);
                        }
                    }
                }
            }
            return result;
        }
    }
}
