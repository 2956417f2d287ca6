namespace DataProvider {
    
    
    /// <summary>
    /// The PI function returns the value of π as a floating point value.
    /// </summary>
    internal class PiFunction : ScalarFunction {
        
        public PiFunction() : 
                base("PI", 8, 0, 0) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            // This literal is the double nearest to π, the same value as Math.PI.
            object result = 3.1415926535897931;
            return result;
        }
    }
}
