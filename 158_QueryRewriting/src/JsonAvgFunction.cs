/*
 * Implements JSON_AVG over the values that JsonSumFunction.ResolveJsonValues collects for a
 * document and path. Each non-null value is parsed with StringUtil.nF and added, and the sum is
 * divided by the number of non-null values.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression JSON_AVG implementation.</summary>
    internal class JsonAvgFunction : ScalarFunctionBase
    {
        public JsonAvgFunction()
            : base("JSON_AVG", 8, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            if (!this.AllArgumentsValid(args, true))
            {
                return null;
            }

            StringList2 allValues = JsonSumFunction.ResolveJsonValues(args, this.GetName());

            double sum = 0.0;
            int valueNumber = 0;

            foreach (object item in allValues)
            {
                if (item != null)
                {
                    // Null entries, such as those for a missing path, stay out of both sum and
                    // divisor, so if nF gives 2 and 4 and a third entry is null, the result is 6 /
                    // 2 = 3.
                    valueNumber++;
                    string val = (string)item;

                    try
                    {
                        sum += StringUtil.nF(val, 0.0);
                    }
                    catch (Exception )
                    {
                        throw FunctionErrors.CreateException("Function", "Function '{0}': The value {1} is not a numeric.", this.GetName(), val);
                    }
                }
            }

            // With no non-null value the result is null instead of a division by zero.
            if (valueNumber == 0)
            {
                return null;
            }

            return sum / valueNumber;
        }
    }
}
