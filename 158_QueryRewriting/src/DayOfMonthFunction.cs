/*
 * Gives the same result as DAY by forwarding the context and arguments unchanged to a DayFunction
 * created once per instance.
 */
namespace QueryRewriting {
    class DayOfMonthFunction : ScalarFunctionBase {
        private DayFunction dayFunction;
        public DayOfMonthFunction() : base("DAYOFMONTH", 11, 1, 1) {
            dayFunction = new DayFunction();
        }
        public override object Invoke(EvaluationContext context, object[] args) {
            return dayFunction.Invoke(context, args);
        }
    }
}
