/*
 * Maps a date argument to its English month name through a fixed twelve-entry table. Null comes
 * back when the argument fails the opening check or when no date object is obtained.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The MONTHNAME function returns the name of the month of the given date.
    /// </summary>
    internal class MonthNameFunction : ScalarFunction {
        
        /// <summary>
        /// The twelve entries are ordered so that array index plus one is the month number.
        /// </summary>
        private static string[] MonthNames = new string[] {"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
        
        public MonthNameFunction() : 
                base("MONTHNAME", 16, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            DateTimeParser date;
            object result;
            // Both conditions must hold to go on: IsTrueValue must be false and the text from
            // Functions.VN must be non-empty.
            bool check = (IsTrueValue(args[0]) == false) && (ScalarFunction.Functions.VN(args[0], null).Length > 0);
            if ((check == false)) {
                result = null;
            }
            else {
                check = (args[0] is DateTimeParser);
                if ((check == true)) {
                    date = ((DateTimeParser)(args[0]));
                }
                else {
                    date = ScalarFunction.Functions.wb(args[0], null);
                }
                // The value from l() is used as a 1-based index, so 1 selects January at index 0
                // and 12 selects December at index 11.
                result = (date == null) ? null : MonthNames[(date.l() - 1)];
            }
            return result;
        }
    }
}
