/*
 * Returns the smallest of one or more arguments using the evaluator's Gt comparison, and gives the
 * planner a result type for the call. Evaluate walks the arguments left to right, replacing the
 * current pick whenever it compares greater than the next one. BuildAggregate collects a type code
 * per argument and asks ResolveResultType for a single code, which is wrapped in a FunctionNode.
 */
namespace DataProvider
{
	internal class LeastFunction : ScalarFunction
	{
		public LeastFunction() : base("LEAST", -99, 1, -1) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			// A single argument is returned as is, even when it is null, before any other check.
			if (arg.Length == 1)
			{
				return arg[0];
			}

			object obj1 = arg[0];
			if (obj1 == null)
			{
				return null;
			}

            IMergeResolver ushq = executionContext.GetEvaluator();
			for (int i = 1; i < arg.Length; i++)
			{
				object obj2 = arg[i];
				// If IsTrueValue holds for any later argument, the whole result is null.
				if (IsTrueValue(obj2))
				{
					return null;
				}
				object obj3 = ushq.Compare(obj1, obj2, ComparisonKind.Gt);
				// A null comparison result keeps the current pick, and equal values keep the
				// earlier one.
				if (obj3 != null && (bool)obj3)
				{
					obj1 = obj2;
				}
			}

			return obj1;
		}

        public override IBinding BuildAggregate(IBinding[] array)
        {
            // An argument with neither an expression nor a value source leaves its code at 0. That
            // code is outside the numeric set, so it forces the non-numeric rules.
            int[] typeArray = new int[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].GetExpression() != null)
                {
                    typeArray[i] = array[i].GetExpression().n();
                }
                else if (array[i].GetValueSource() != null)
                {
                    typeArray[i] = array[i].GetValueSource().U();
                }
            }

            int vsqi = ResolveResultType(typeArray);
            ExtendedSettings node = new ExtendedSettings(-1, "", "", "", "", GetName(), GetName(), vsqi, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            IBinding result = new FunctionNode(node, null);
            return result;
        }

        private static int ResolveResultType(int[] types)
        {
            // 16 is the fallback. An empty array passes AreAllNumeric but matches no loop, so it
            // also gets 16.
            int result = 16;

            // Within the numeric set, the first code present in the order 7, 8, 15, 12, 11, 10
            // wins: {11, 8} gives 8, and {12, 10} gives 12.
            if (AreAllNumeric(types))
            {
                foreach (int i in types)
                {
                    if (i == 7)
                    {
                        return 7;
                    }
                }
                foreach (int i in types)
                {
                    if (i == 8)
                    {
                        return 8;
                    }
                }
                foreach (int i in types)
                {
                    if (i == 15)
                    {
                        return 15;
                    }
                }
                foreach (int i in types)
                {
                    if (i == 12)
                    {
                        return 12;
                    }
                }
                foreach (int i in types)
                {
                    if (i == 11)
                    {
                        return 11;
                    }
                }
                foreach (int i in types)
                {
                    if (i == 10)
                    {
                        return 10;
                    }
                }
            }
            else
            {
                // Otherwise 6, 5 or 17 is returned only when every code equals it, so {5, 16} or
                // {5, 6} falls through to 16.
                if (AreAllOfType(types, 6))
                {
                    return 6;
                }
                if (AreAllOfType(types, 5))
                {
                    return 5;
                }
                if (AreAllOfType(types, 17))
                {
                    return 17;
                }
                foreach (int i in types)
                {
                    if (i == 16)
                    {
                        return 16;
                    }
                }
            }

            return result;
        }

        private static bool AreAllNumeric(int[] types)
        {
            foreach (int type in types)
            {
                if (type != 12 &&
                    type != 7 &&
                    type != 15 &&
                    type != 8 &&
                    type != 11 &&
                    type != 10)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool AreAllOfType(int[] types, int typeInList)
        {
            foreach (int type in types)
            {
                if (type != typeInList)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
