/*
 * Builds a string of count spaces by adding one space on each loop pass; null is returned when
 * IsTrueValue reports true.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The SPACE function returns a string of repeated spaces equal to the specified number.
    /// </summary>
    internal class SpaceFunction : ScalarFunction {
        
        public SpaceFunction() : 
                base("SPACE", 16, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            int count;
            string spaces;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                count = 0;
                count = ScalarFunction.Functions.Vi(args[0], 0);
                spaces = "";
                // A count of zero or less skips the loop and returns an empty string, whereas
                // REPLICATE returns null in that case. Each pass creates a new string.
                while ((count > 0)) {
                    spaces = (spaces + ' ');
                    count = (count - 1);
                }
                result = spaces;
            }
            return result;
        }
    }
}
