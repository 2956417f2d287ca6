namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The POWER function returns the value of the first argument raised to the power of the second.
    /// </summary>
    internal class PowerFunction : ScalarFunction {
        
        public PowerFunction() : 
                base("POWER", -99, 2, 2) {
        }
        
        /// <summary>
        /// A flagged argument on either side gives NULL. Otherwise both are converted to double.
        /// </summary>
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            double baseValue;
            double exponent;
            object result;
            bool check = ((IsTrueValue(args[0]) == false) 
                        && (IsTrueValue(args[1]) == false));
            if ((check == false)) {
                result = null;
            }
            else {
                baseValue = ScalarFunction.Functions.VS(args[0], 0);
                exponent = ScalarFunction.Functions.VS(args[1], 0);
                // Math.Pow follows IEEE rules, so for example a negative base with a fractional
                // exponent gives NaN.
                result = System.Math.Pow(baseValue, exponent);
            }
            return result;
        }
    }
}
