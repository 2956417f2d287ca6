/*
 * Implements LEN: the argument converted with ValueConverter.pn yields 0 when StringUtil.uu
 * reports true for it and its Length otherwise, while a true IsValidArgument gives null.
 */
namespace QueryRewriting
{
    /// <summary>Expression LEN implementation.</summary>
    internal class LenFunction : ScalarFunctionBase
    {
        public LenFunction()
            : base("LEN", 11, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            if (this.IsValidArgument(args[0]))
            {
                return null;
            }

            string st = ValueConverter.pn(args[0], null);

            if (StringUtil.uu(st))
            {
                return 0;
            }

            return st.Length;
        }
    }
}
