/*
 * Implements ISDATE by trial parsing. The text goes to DateTimeParameterValue.B with the optional
 * format, or to DateTimeParameterValue.N when no format is given. The answer is 1 when that call
 * returns and 0 when it throws.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression ISDATE implementation.</summary>
    internal class IsDateFunction : ScalarFunctionBase
    {
        public IsDateFunction()
            : base("ISDATE", 11, 1, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            // An argument for which IsValidArgument is true counts as not a date, giving 0 rather
            // than null.
            if (this.IsValidArgument(args[0]))
            {
                return 0;
            }

            string value = ValueConverter.pn(args[0], null);

            string formatdate = "";

            if (args.Length > 1)
            {
                formatdate = ValueConverter.pn(args[1], null);
            }

            if (value == null || value.Length <= 0)
            {
                return "0";
            }

            try
            {
                // A null or empty format falls back to the format-free N call.
                if (formatdate != null && formatdate.Length > 0)
                {
                    DateTimeParameterValue.B(value, formatdate, false, true);
                }
                else
                {
                    DateTimeParameterValue.N(value);
                }

                int result = 1;

                return result;
            }
            catch (Exception )
            {
                return 0;
            }
        }
    }
}
