/*
 * Implements GREATEST over one or more arguments. Evaluate walks the arguments left to right and
 * keeps the current maximum using the context's evaluator. BuildAggregate derives a result type
 * code from the bindings' type codes and wraps it in a FunctionNode; ResolveResultType, AllNumeric
 * and AllOfType serve only that type choice.
 */
namespace DataProvider
{
    internal class GreatestFunction : ScalarFunction
    {

        public GreatestFunction()
            : base("GREATEST", -99, 1, -1)
        {
        }

        public override object Evaluate(FormulaContext context, object[] args)
        {
            this.ValidateArguments(args);

            // A single argument comes back as is, even when it is null.
            if (args.Length == 1)
            {
                return args[0];
            }
            else
            {
                object maxValue = args[0];
                // A null first argument makes the whole result null, and any later argument for
                // which IsTrueValue holds does the same.
                if (maxValue == null)
                {
                    return null;
                }

                IMergeResolver comparer = context.GetEvaluator();

                // find the greatest value in params.
                for (int i = 1; i < args.Length; i++)
                {
                    object value = args[i];
                    if (IsTrueValue(value))
                    {
                        return null;
                    }

                    // The candidate replaces the maximum only when Compare returns true; a null or
                    // false result keeps the value already held.
                    object result = comparer.Compare(value, maxValue, ComparisonKind.qqW);
                    if (result != null && (bool)result)
                    {
                        maxValue = value;
                    }
                }


                return maxValue;
            }
        }

        /// <summary>
        /// A binding with neither an expression nor a value source keeps type code 0. That code is
        /// neither numeric nor equal to 6, 5 or 17, so ResolveResultType then returns 16.
        /// </summary>
        public override IBinding BuildAggregate(IBinding[] bindings)
        {
            int[] types = new int[bindings.Length];
            for (int j = 0; j < bindings.Length; j++)
            {
                if (bindings[j].GetExpression() != null)
                {
                    types[j] = bindings[j].GetExpression().n();
                }
                else if (bindings[j].GetValueSource() != null)
                {
                    types[j] = bindings[j].GetValueSource().U();
                }
            }

            int type = ResolveResultType(types);

            ExtendedSettings n = new ExtendedSettings(-1, "", "", "", "", GetName(), GetName(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);

            return new FunctionNode(n, null);
        }

        /// <summary>
        /// When every code is numeric, the first code present in the order 7, 8, 15, 12, 11 wins;
        /// for example, {11, 8} gives 8 and {12, 15} gives 15, while codes made only of 10 fall
        /// through to 16. Otherwise 6, 5 or 17 wins only if every code has that value, and anything
        /// else gives 16. An empty array counts as all numeric and also gives 16.
        /// </summary>
        private static int ResolveResultType(int[] types)
        {
            if (AllNumeric(types))
            {
                foreach (int j in types) if (j == 7) return 7;
                foreach (int j in types) if (j == 8) return 8;
                foreach (int j in types) if (j == 15) return 15;
                foreach (int j in types) if (j == 12) return 12;
                foreach (int j in types) if (j == 11) return 11;
            }
            else
            {
                if (AllOfType(types, 6)) return 6;
                if (AllOfType(types, 5)) return 5;
                if (AllOfType(types, 17)) return 17;
                foreach (int j in types) if (j == 16) return 16;
            }

            return 16;

        }

        private static bool AllNumeric(int[] types)
        {
            foreach (int j in types) if (j != 12 && j != 7 && j != 15 && j != 8 && j != 11 && j != 10) return false;
            return true;
        }

        private static bool AllOfType(int[] types, int w)
        {
            foreach (int j in types) if (j != w) return false;
            return true;
        }

    }
}
