/*
 * Implements LOG: it converts the value with ValueConverter.pR and takes an optional base, default
 * e, giving log(value) / log(base). One argument therefore gives the natural logarithm, and LOG(8,
 * 2) gives 3.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression LOG implementation.</summary>
    internal class LogFunction : ScalarFunctionBase
    {
        public LogFunction()
            : base("LOG", 8, 1, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            if (this.IsValidArgument(args[0]))
            {
                return null;
            }

            double value = ValueConverter.pR(args[0], 1.0);

            double logBase = Math.E;

            if (args.Length > 1)
            {
                logBase = ValueConverter.pR(args[1], Math.E);
            }

            // Math.Log follows IEEE rules, so a value of 0 gives negative infinity and a negative
            // value gives NaN before ToNullableDouble.
            return ToNullableDouble(Math.Log(value) / Math.Log(logBase));
        }
    }
}
