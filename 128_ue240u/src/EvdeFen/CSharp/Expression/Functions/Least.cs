/*
 * Returns the smallest argument for LEAST and works out the declared result type. Evaluate walks
 * left to right with the context's comparer, replacing the current value only when LessThan
 * reports true, and returns null as soon as it meets a null argument. GetResultType gathers a data
 * type code for each parameter, and GetSmallestNumericDataType picks one code by fixed rules, with
 * 16 as the fallback.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Least : RSqlFunction
    {
        public Least() : base("LEAST", -99, 1, -1) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            object smallestValue = null;
            // A single argument is returned as it is, without any comparison.
            if (args.Length == 1) return args[0];
            smallestValue = args[0];
            if (smallestValue == null) return null;
            ValueComparer lComparer = context.GetComparer();
            for (int curArg = 1; curArg < args.Length; curArg++)
            {
                object curObject = args[curArg];
                if (IsNull(curObject)) return null;
                // A null or false comparison keeps the current value, so on a tie the earlier
                // argument is kept. Example: 5, 3, 4 gives 3.
                object comparison = lComparer.Compare(curObject, smallestValue, ComparisonOperator.LessThan);
                if (comparison != null && (bool)comparison)
                {
                    smallestValue = curObject;
                }
            }
            return smallestValue;
        }

        public override ExpressionResult GetResultType(ExpressionResult[] parameters)
        {
            int[] iDataTypes = new int[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                // A parameter with neither a column nor a parameter leaves 0 in its slot. That
                // sends the choice into the non-numeric branch, and because 0 matches none of that
                // branch's codes, the result is 16.
                if (parameters[i].GetColumn() != null)
                {
                    iDataTypes[i] = parameters[i].GetColumn().GetDataType();
                }
                else if (parameters[i].GetParameter() != null)
                {
                    iDataTypes[i] = parameters[i].GetParameter().GetDataType();
                }
            }
            int iDataType = GetSmallestNumericDataType(iDataTypes);
            ColumnInfo lColumn = new ColumnInfo(-1, "", "", "", "", GetName(), GetName(), iDataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            ExpressionResult lRecette = new ColumnExpressionResult(lColumn, null);
            return lRecette;
        }

        static int GetSmallestNumericDataType(int[] pDataTypes)
        {
            int lSmallestDataType = 16;
            // When every code is in the set accepted by AllAreNumericDataType, the first code
            // present in the order 7, 8, 15, 12, 11 wins. Codes that are all 10, or an empty
            // array, fall through to 16. Example: codes 12 and 8 give 8.
            if (AllAreNumericDataType(pDataTypes))
            {
                foreach (int i in pDataTypes)
                {
                    if (i == 7)
                    {
                        return 7;
                    }
                }
                foreach (int i in pDataTypes)
                {
                    if (i == 8)
                    {
                        return 8;
                    }
                }
                foreach (int i in pDataTypes)
                {
                    if (i == 15)
                    {
                        return 15;
                    }
                }
                foreach (int i in pDataTypes)
                {
                    if (i == 12)
                    {
                        return 12;
                    }
                }
                foreach (int i in pDataTypes)
                {
                    if (i == 11)
                    {
                        return 11;
                    }
                }

            }
            else
            {
                // In the other branch, 6, 5 or 17 is kept only when every parameter has that code;
                // any mix gives 16.
                if (AllMatch(pDataTypes, 6)) return 6;
                if (AllMatch(pDataTypes, 5)) return 5;
                if (AllMatch(pDataTypes, 17)) return 17;
                foreach (int i in pDataTypes)
                {
                    if (i == 16)
                    {
                        return 16;
                    }
                }
            }
            return lSmallestDataType;
        }

        static bool AllAreNumericDataType(int[] pDataTypes)
        {
            foreach (int i in pDataTypes)
            {
                if (!(i == 12 || i == 7 || i == 15 || i == 8 || i == 11 || i == 10))
                {
                    return false;
                }
            }
            return true;
        }

        static bool AllMatch(int[] pDataTypes, int valueToCompare)
        {
            foreach (int i in pDataTypes)
            {
                if (i != valueToCompare)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
