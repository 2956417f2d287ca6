/*
 * Implements LEAST at two stages. Invoke keeps a running least value, asking the registry from
 * ctx.gf() to compare each later argument with it under ComparisonOp.LessThan. BindArguments
 * derives a result type code from the argument nodes and wraps it in a FunctionExpression.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression LEAST implementation.</summary>
    internal class LeastFunction : ScalarFunctionBase
    {
        public LeastFunction()
            : base("LEAST", -99, 1, -1)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            // A single argument is returned as given, without the null or validity checks that
            // later arguments get.
            if (args.Length == 1)
            {
                return args[0];
            }

            object least = args[0];

            if (least == null)
            {
                return null;
            }

            FunctionRegistry registry = ctx.gf();
            int index = 1;

            while (index < args.Length)
            {
                object candidate = args[index];

                // Any later argument for which IsValidArgument is true makes the whole result
                // null.
                if (this.IsValidArgument(candidate))
                {
                    return null;
                }

                object comparison = registry.dK(candidate, least, ComparisonOp.LessThan);

                // Only a non-null true from dK replaces least; false or a null comparison keeps
                // the current value.
                if (comparison != null && (bool)comparison)
                {
                    least = candidate;
                }

                index++;
            }

            return least;
        }

        public override ExpressionNode BindArguments(ExpressionNode[] args)
        {
            int[] types = new int[args.Length];

            for (int k = 0; k < args.Length; k++)
            {
                // Each node's type code comes from lS().q(), or else from lm().Y(). A node with
                // neither keeps code 0, which falls outside the first set below.
                if (args[k].lS() != null)
                {
                    types[k] = args[k].lS().q();
                }
                else if (args[k].lm() != null)
                {
                    types[k] = args[k].lm().Y();
                }
            }

            int result = ResolveResultType(types);
            ErrorInfo parameters = new ErrorInfo(-1, string.Empty, string.Empty, string.Empty, string.Empty, this.GetName(), this.GetName(), result, 0, 0, 0, 0, false, false, false,
                true, true, false, false, null, null, null);
            return new FunctionExpression(parameters, null);
        }

        private static int ResolveResultType(int[] types)
        {
            // When every code is 12, 7, 15, 8, 11 or 10, the first of 7, 8, 15, 12, 11 present
            // wins, so {11, 8} resolves to 8. Input of only 10s, or an empty input, finds none and
            // ends at 16.
            if (AreAllNumeric(types))
            {
                foreach (int candidate in new[] { 7, 8, 15, 12, 11 })
                {
                    if (Array.IndexOf(types, candidate) >= 0)
                    {
                        return candidate;
                    }
                }
            }
            else
            {
                // Otherwise a code shared by all arguments is kept when it is 6, 5 or 17, so {6,
                // 6} gives 6 while {6, 5} falls to 16.
                foreach (int candidate in new[] { 6, 5, 17 })
                {
                    if (AllEqual(types, candidate))
                    {
                        return candidate;
                    }
                }

                if (Array.IndexOf(types, 16) >= 0)
                {
                    return 16;
                }
            }

            return 16;
        }

        private static bool AreAllNumeric(int[] types)
        {
            foreach (int type in types)
            {
                if (!(type == 12 || type == 7 || type == 15 || type == 8 || type == 11 || type == 10))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool AllEqual(int[] types, int expected)
        {
            foreach (int type in types)
            {
                if (type != expected)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
