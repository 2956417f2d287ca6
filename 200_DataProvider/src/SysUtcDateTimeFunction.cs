namespace DataProvider {
    
    
    /// <summary>
    /// The SYSUTCDATETIME function returns the UTC date and time of when this function is called.
    /// </summary>
    internal class SysUtcDateTimeFunction : ScalarFunction {
        
        public SysUtcDateTimeFunction() : 
                base("SYSUTCDATETIME", 6, 0, 0) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            // DateTimeParser.E() is called and bM() is then applied to its result.
            object result = DateTimeParser.E().bM();
            return result;
        }
    }
}
