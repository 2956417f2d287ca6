/*
 * Maps the month of a date argument to a quarter by testing it against 3, 6, 9 and 12 in turn.
 * Null is returned when IsTrueValue reports true, and a month outside 1 to 12 raises a function
 * error.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The QUARTER function returns the quarter (a number from 1 to 4) of the year in which the given date is contained.
    /// </summary>
    internal class QuarterFunction : ScalarFunction {
        
        public QuarterFunction() : 
                base("QUARTER", 11, 1, 1) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            DateTimeParser date;
            int month;
            object result;
            bool check = IsTrueValue(args[0]);
            if ((check == true)) {
                result = null;
            }
            else {
                // A new DateTimeParser is passed as the second argument to Functions.wb, and the
                // month is then read from whichever object comes back.
                date = ScalarFunction.Functions.wb(args[0], new DateTimeParser());
                month = date.l();
                check = (month>0);
                if ((check == true)) {
                    // Upper bounds are tested in rising order, so month 5 fails the test against
                    // 3, passes the test against 6 and gives quarter 2.
                    check = (month<=3);
                    if ((check == true)) {
                        result = 1;
                    }
                    else {
                        check = (month<=6);
                        if ((check == true)) {
                            result = 2;
                        }
                        else {
                            check = (month<=9);
                            if ((check == true)) {
                                result = 3;
                            }
                            else {
                                check = (month<=12);
                                if ((check == true)) {
                                    result = 4;
                                }
                                else {
                                    // Only a month of 13 or more reaches this branch.
                                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
                                }
                            }
                        }
                    }
                }
                else {
                    // Zero and negative months land here with the same message used for months
                    // above 12.
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
                }
            }
            return result;
        }
    }
}
