/*
 * Computes the tangent of the numeric argument with Math.Tan and returns null when IsTrueValue
 * reports true.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// TAN returns the tangent of an angle given in radians.
    /// </summary>
    internal class TanFunction : ScalarFunction {
        
        public TanFunction() : 
                base("TAN", 8, 1, 1) {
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
                // Math.Tan returns NaN for infinite input, and its result passes through
                // ToNumberOrNull, as in SQRT.
                result = ToNumberOrNull(System.Math.Tan(angle));
            }
            return result;
        }
    }
}
