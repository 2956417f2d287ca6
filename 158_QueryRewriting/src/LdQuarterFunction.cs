/*
 * Implements LDQUARTER like LDMONTH, except that the optional second argument is multiplied by 3
 * before W and a further W shift runs before the new value is built from u(), v() and sN().
 */
namespace QueryRewriting
{
    /// <summary>Expression LDQUARTER implementation.</summary>
    internal class LdQuarterFunction : ScalarFunctionBase
    {
        public LdQuarterFunction()
            : base("LDQUARTER", 5, 1, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);
            DateTimeParameterValue date = this.GetOrConvertNode(ctx, args[0], DateTimeParameterValue.s());

            if (args.Length >= 2)
            {
                int quarters = ValueConverter.py(args[1], 0);

                date.W(quarters * 3);
            }

            // The shift is 2 - (v() - 1) % 3, so a v() of 1 gives 2, 5 gives 1 and 3 gives 0.
            date.W(2 - (date.v() - 1) % 3);

            DateTimeParameterValue result = new DateTimeParameterValue(date.u(), date.v(), date.sN());

            return result;
        }
    }
}
