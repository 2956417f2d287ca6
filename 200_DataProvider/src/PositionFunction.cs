namespace DataProvider {
    
    
    /// <summary>
    /// The POSITION function returns an integer that is the starting position of a character expression within another character expression.
    /// </summary>
    internal class PositionFunction : ScalarFunction {
        
        public PositionFunction() : 
                base("POSITION", 11, 2, 2) {
        }
        
        /// <summary>
        /// The first argument is searched for inside the second, without regard to case.
        /// </summary>
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            string value;
            object result;
            bool check = ((IsTrueValue(args[0]) == false) 
                        && (IsTrueValue(args[1]) == false));
            if ((check == false)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[1], null);
                value = ScalarFunction.Functions.VN(args[0], null);
                // A miss gives -1 from the search, which becomes 0 after the +1, so 0 means not
                // found.
                result = (IndexOfFunction.IndexOfIgnoreCase(text, value, 0) + 1);
            }
            return result;
        }
    }
}
