/*
 * Returns one field of a text split on the first character of a separator, picked by a 1-based
 * index that may also count from the end.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SplitFunction : ScalarFunctionBase
    {
        public SplitFunction() : base("SPLIT", 16, 3, 3)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if(IsValidArgument(args[0]) || IsValidArgument(args[1]) || IsValidArgument(args[2]))
            {
                return null;
            }

            string text = ValueConverter.pn(args[0], null);
            string separator = ValueConverter.pn(args[1], null);
            // When StringUtil.uu returns true for the separator, the result is null, and
            // separator[0] is never read.
            if(StringUtil.uu(separator))
            {
                return null;
            }

            int index = ValueConverter.py(args[2], 1);
            string[] parts = StringUtil.Fa(text, separator[0]);
            // With three fields, index 2 becomes 1 and gives the second field, -1 becomes 2 and
            // gives the last, and 0 becomes -1 and yields null below.
            if(index < 0)
            {
                index += parts.Length;
            }
            else
            {
                index--;
            }

            if((index < 0) || (index >= parts.Length))
            {
                return null;
            }

            return parts[index];

        }
    }
}
