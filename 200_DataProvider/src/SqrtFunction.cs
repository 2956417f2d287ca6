/*
 * Takes the square root of the numeric argument with Math.Sqrt and returns null when IsTrueValue
 * reports true.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The SQRT function returns the square root of a number.
    /// </summary>
    internal class SqrtFunction : ScalarFunction {
        
        public SqrtFunction() : 
                base("SQRT", 8, 1, 1) {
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
                // Math.Sqrt gives NaN for negative input, so -4 reaches ToNumberOrNull as NaN
                // instead of raising an error.
                result = ToNumberOrNull(System.Math.Sqrt(number));
            }
            return result;
        }
    }
}
