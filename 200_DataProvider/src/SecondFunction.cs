/*
 * Returns the value of EQ() on a date obtained from the argument, or null when IsTrueValue reports
 * true.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The SECOND function returns the second of the given date.
    /// </summary>
    internal class SecondFunction : ScalarFunction {
        
        public SecondFunction() : 
                base("SECOND", 11, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            DateTimeParser date;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                // A new DateTimeParser is passed to Functions.wb as its second argument, and EQ()
                // is read from whichever object comes back.
                date = ScalarFunction.Functions.wb(args[0], new DateTimeParser());
                result = date.EQ();
            }
            return result;
        }
    }
}
