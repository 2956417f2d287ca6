/*
 * Squares the numeric argument as a double and returns null when IsTrueValue reports true.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The SQUARE function returns the square of the specified expression.
    /// </summary>
    internal class SquareFunction : ScalarFunction {
        
        public SquareFunction() : 
                base("SQUARE", 8, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            double number;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                number = ScalarFunction.Functions.VS(args[0], 0);
                // The product is returned directly, so an input of 1e200 gives positive infinity
                // rather than an error.
                result = (number * number);
            }
            return result;
        }
    }
}
