/*
 * Builds a DateTimeParser from five integer parts taken in the order year, month, day, hour and
 * minute. Conversion and range checking are separate passes: all five values are converted first,
 * then each is checked against its limits. The first failure in either pass raises a function
 * error naming that part.
 */
namespace DataProvider {
    using System;
    
    
    /// <summary>
    /// The SMALLDATETIMEFROMPARTS function returns a date and time built from the given year, month, day, hour and minute.
    /// </summary>
    internal class SmallDateTimeFromPartsFunction : ScalarFunction {
        
        public SmallDateTimeFromPartsFunction() : 
                base("SMALLDATETIMEFROMPARTS", 6, 5, 5) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            int year;
            int month;
            int day;
            int hour;
            int minute;
            Exception error;
            // Each part has its own try block, so a conversion failure raises an error naming that
            // part, and a failure on year stops before month is read.
            try {
                year = ScalarFunction.Functions.Vi(args[0], 0);
            }
            catch (Exception ex) {
                // The raised error carries only the part's message, not the detail of the caught
                // exception.
                error = ex;
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
            }
            try {
                month = ScalarFunction.Functions.Vi(args[1], 0);
            }
            catch (Exception ex) {
                error = ex;
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
            }
            try {
                day = ScalarFunction.Functions.Vi(args[2], 0);
            }
            catch (Exception ex) {
                error = ex;
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
            }
            try {
                hour = ScalarFunction.Functions.Vi(args[3], 0);
            }
            catch (Exception ex) {
                error = ex;
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
            }
            try {
                minute = ScalarFunction.Functions.Vi(args[4], 0);
            }
            catch (Exception ex) {
                error = ex;
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
            }
            object result;
            // Year 0 is accepted; only negative years fail.
            bool check = (year>=0);
            if ((check == false)) {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
            }
            // The checks run in the order year, month, day, hour, minute, so input with both month
            // 13 and hour 25 raises the month error.
            check = ((month>=1) 
                        && (month<=12));
            if ((check == false)) {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
            }
            // Day is tested only against 1 to 31, not against the month, so day 31 with month 2
            // passes here and goes on to the DateTimeParser constructor.
            check = ((day>=1) 
                        && (day<=31));
            if ((check == false)) {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
            }
            // Hours 0 to 23 and minutes 0 to 59 follow a 24-hour clock.
            check = ((hour>=0) 
                        && (hour<=23));
            if ((check == false)) {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
            }
            check = ((minute>=0) 
                        && (minute<=59));
            if ((check == false)) {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
            }
            result = new DateTimeParser(year, month, day, hour, minute, 0);
            return result;
        }
    }
}
