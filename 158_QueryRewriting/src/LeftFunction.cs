/*
 * Implements LEFT: it converts the text with ValueConverter.pn and the count with
 * ValueConverter.py, then passes StringSlice.s the text, 0 and the count clamped to the text
 * length.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression LEFT implementation.</summary>
    internal class LeftFunction : ScalarFunctionBase
    {
        public LeftFunction()
            : base("LEFT", 16, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            if (this.IsValidArgument(args[0]) || this.IsValidArgument(args[1]))
            {
                return null;
            }

            string value = ValueConverter.pn(args[0], null);

            int count = -1;

            count = ValueConverter.py(args[1], 0);

            // A negative count raises a function error. A count of 0 passes 0 as the end, and a
            // count of 10 on "abc" passes 3.
            if (count < 0)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': The count value requires a positive number.", this.GetName());
            }

            return StringSlice.s(value, 0, Math.Min(value.Length, count));
        }
    }
}
