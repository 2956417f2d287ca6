/*
 * DAYOFMONTH is an alias: Evaluate hands its arguments to a private DayFunction, so its validation
 * and result are exactly DAY's.
 */
namespace DataProvider
{
    class DayOfMonthFunction : FunctionBase
    {
        private DayFunction dayFunction;

        public DayOfMonthFunction()
            : base("DAYOFMONTH", 12, 1, 1)
        {
            this.dayFunction = new DayFunction();
        }

        public override object Evaluate(object[] b) {
            return dayFunction.Evaluate(b);
        }
    }
}
