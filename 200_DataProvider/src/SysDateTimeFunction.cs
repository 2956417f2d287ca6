namespace DataProvider {
    /// <summary>
    /// The SYSDATETIME function returns the current date and time, the same as CURRENT_TIMESTAMP.
    /// </summary>
    internal class SysDateTimeFunction : ScalarFunction {
        
        public SysDateTimeFunction() : 
                base("SYSDATETIME", 6, 0, 0) {
        }
        
        /// <summary>
        /// A new CurrentTimestampFunction is built on each call and its result is returned as is.
        /// </summary>
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            CurrentTimestampFunction timestamp = new CurrentTimestampFunction();
            object result = timestamp.Evaluate(context, args);
            return result;
        }
    }
}
