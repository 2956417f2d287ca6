/*
 * Implements FROM_DAYS for one argument. An argument for which IsTrueValue holds gives null, and
 * day numbers below 578101 throw. Otherwise the date starts at 1582-10-15 and j receives days
 * minus 578101, so 578101 itself passes zero.
 */
namespace DataProvider
{
    internal class FromDaysFunction : ScalarFunction
    {
        public FromDaysFunction()
        : base("FROM_DAYS", 5, 1, 1) { }

        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0])) return null;
            int days = Functions.Vi(args[0], 0), offset = 578101;
            DateTimeParser date = new DateTimeParser(1582, 10, 15, 0, 0, 0);
            if (days < offset)
                throw ErrorMessages2.CreateException("Function",
                    "The date should not be earlier than 1582-10-15, " +
                    "since the FROM_DAYS function is not reliable for date earlier than 1582-10-15.");
            date.j(days - offset);
            date.ql(1);
            return date;
        }
    }
}
