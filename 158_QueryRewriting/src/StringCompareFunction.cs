/*
 * Compares two strings and returns 1, -1 or 0; an optional third argument chooses the flag passed
 * to StringUtil.aL.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class StringCompareFunction : ScalarFunctionBase
    {
        public StringCompareFunction() : base("STRING_COMPARE", 11, 2, 3)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            this.ValidateArgumentCount(args);
            bool flag = false;
            if(args.Length > 2)
            {
                // The third argument is converted to string before StringUtil.nw reads it,
                // with false as its default.
                flag = StringUtil.nw(ValueConverter.pn(args[2], null), false);
            }

            // Order before aL is called: IsValidArgument true for only the first argument gives 1,
            // for only the second gives -1, and for both gives 0.
            if (IsValidArgument(args[0]) && !IsValidArgument(args[1]))
                return 1;
            if (!IsValidArgument(args[0]) && IsValidArgument(args[1]))
                return -1;
            if (IsValidArgument(args[0]) && IsValidArgument(args[1]))
                return 0;
            // The two calls differ only in the final boolean, which is the flag.
            if(flag)
            {
                return StringUtil.aL(ValueConverter.pn(args[0], ""), ValueConverter.pn(args[1], ""), true);
            }
            return StringUtil.aL(ValueConverter.pn(args[0], ""), ValueConverter.pn(args[1], ""), false);
        }
    }
}
