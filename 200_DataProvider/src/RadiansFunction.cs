/*
 * Converts a degree value to radians with a single multiplication and returns null when
 * IsTrueValue reports true.
 */
namespace DataProvider {
    /// <summary>
    /// The RADIANS function converts degree values into radians.
    /// </summary>
    internal class RadiansFunction : ScalarFunction {
        
        public RadiansFunction() : 
                base("RADIANS", 8, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            double degrees;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                degrees = ScalarFunction.Functions.VS(args[0], 0);
                // For example, 90 gives 90 × 0.017453292519943295, about 1.5708.
                result = (degrees * 0.017453292519943295);
            }
            return result;
        }
    }
}
