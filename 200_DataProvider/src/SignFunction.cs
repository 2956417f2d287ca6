/*
 * Classifies a number as -1, 0 or 1 by comparing it with zero and returns null when IsTrueValue
 * reports true.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The SIGN function returns the sign of the specified expression.
    /// </summary>
    internal class SignFunction : ScalarFunction {
        
        public SignFunction() : 
                base("SIGN", 11, 1, 1) {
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
                // The second argument to Functions.VS here is 1, unlike the 0 used by the other
                // numeric functions.
                number = ScalarFunction.Functions.VS(args[0], 1);
                check = (number == 0);
                if ((check == true)) {
                    // The results are boxed ints although the input is a double. NaN fails both
                    // comparisons and gives 1.
                    result = 0;
                }
                else {
                    check = (number < 0);
                    if ((check == true)) {
                        result = -1;
                    }
                    else {
                        result = 1;
                    }
                }
            }
            return result;
        }
    }
}
