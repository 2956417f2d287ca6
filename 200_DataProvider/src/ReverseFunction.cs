/*
 * Loads the argument's text into a SqlBuilder and returns the string form of what m() gives back.
 * IsTrueValue arguments yield null.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The REVERSE function returns a string expression in reverse order.
    /// </summary>
    internal class ReverseFunction : ScalarFunction {
        
        public ReverseFunction() : 
                base("REVERSE", 16, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            SqlBuilder builder;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                builder = new SqlBuilder(ScalarFunction.Functions.VN(args[0], null));
                // Only the object returned by m() is turned into text, so its content alone
                // decides the result.
                result = builder.m().ToString();
            }
            return result;
        }
    }
}
