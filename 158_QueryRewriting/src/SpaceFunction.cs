/*
 * Returns a string of spaces whose length is the integer argument; for example 3 gives three
 * spaces, and zero or a negative count gives an empty string. When IsValidArgument returns true
 * for the argument, the result is null.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SpaceFunction : ScalarFunctionBase
    {
        public SpaceFunction() : base("SPACE", 16, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if(IsValidArgument(args[0]))
                return null;
            int count = 0;
            count = ValueConverter.py(args[0], 0);
            string result = "";
            while(count > 0)
            {
                result += ' ';
                count--;
            }
            return result;
        }
    }
}
