/*
 * Implements LDMONTH. The first argument is resolved by GetOrConvertNode, with
 * DateTimeParameterValue.s() as the fallback, and an optional second argument read through
 * ValueConverter.py is applied with W. A new value is then built from u(), v() and sN().
 */
namespace QueryRewriting
{
    /// <summary>Expression LDMONTH implementation.</summary>
    internal class LdMonthFunction : ScalarFunctionBase
    {
        public LdMonthFunction()
            : base("LDMONTH", 5, 1, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);
            DateTimeParameterValue date = this.GetOrConvertNode(ctx, args[0], DateTimeParameterValue.s());

            if (args.Length >= 2)
            {
                int months = ValueConverter.py(args[1], 0);

                date.W(months);
            }

            DateTimeParameterValue result = new DateTimeParameterValue(date.u(), date.v(), date.sN());

            return result;
        }
    }
}
