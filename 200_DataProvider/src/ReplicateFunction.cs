/*
 * Repeats the first argument's text a given number of times by appending it to a SqlBuilder in a
 * countdown loop.
 */
namespace DataProvider {
    /// <summary>
    /// The REPLICATE function repeats a string value a specified number of times.
    /// </summary>
    internal class ReplicateFunction : ScalarFunction {
        
        public ReplicateFunction() : 
                base("REPLICATE", 16, 2, 2) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            int count;
            SqlBuilder builder;
            string text;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                // An IsTrueValue first argument gives an empty string here, while a bad count
                // below gives null.
                result = "";
            }
            else {
                count = 0;
                count = ScalarFunction.Functions.Vi(args[1], 0);
                // A count of zero or less yields null. The second argument is never tested with
                // IsTrueValue.
                check = (count >= 1);
                if ((check == false)) {
                    result = null;
                }
                else {
                    builder = new SqlBuilder();
                    text = ScalarFunction.Functions.VN(args[0], null);
                    // Each pass appends the text once, so "ab" with count 3 gives "ababab".
                    while ((count > 0)) {
                        builder.NM(text);
                        count = (count - 1);
                    }
                    result = builder.ToString();
                }
            }
            return result;
        }
    }
}
