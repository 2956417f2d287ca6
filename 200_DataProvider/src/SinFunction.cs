/*
 * Returns the sine of the numeric argument through Math.Sin, or null when IsTrueValue reports
 * true.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The SIN function returns the sine of the argument.
    /// </summary>
    internal class SinFunction : ScalarFunction {
        
        public SinFunction() : 
                base("SIN", 8, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            double angle;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                angle = ScalarFunction.Functions.VS(args[0], 0);
                // The angle is in radians. Unlike SQRT and TAN, the result does not pass through
                // ToNumberOrNull.
                result = System.Math.Sin(angle);
            }
            return result;
        }
    }
}
