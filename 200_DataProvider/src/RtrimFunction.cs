namespace DataProvider {
    
    
    /// <summary>
    /// Removes white spaces from the right end of a string.
    /// </summary>
    internal class RtrimFunction : ScalarFunction {
        
        public RtrimFunction() : 
                base("RTRIM", 16, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            // Neither NULL nor any flagged value is checked here; the VN result goes straight to
            // StringUtil.IA.
            object result = StringUtil.IA(ScalarFunction.Functions.VN(args[0], null));
            return result;
        }
    }
}
