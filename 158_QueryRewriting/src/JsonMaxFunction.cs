/*
 * Implements JSON_MAX over the values from JsonSumFunction.ResolveJsonValues. Entries for which
 * StringUtil.uu is false are converted with ValueConverter.pR, and the largest is kept as a boxed
 * double, or null if none was converted.
 */
namespace QueryRewriting
{
    /// <summary>Expression JSON_MAX implementation.</summary>
    internal class JsonMaxFunction : ScalarFunctionBase
    {
        public JsonMaxFunction()
            : base("JSON_MAX", 8, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            if (!this.AllArgumentsValid(args, true))
            {
                return null;
            }

            StringList2 allValues = JsonSumFunction.ResolveJsonValues(args, this.GetName());

            object max = null;

            foreach (object item in allValues)
            {
                string val = (string)item;

                if (!StringUtil.uu(val))
                {
                    try
                    {
                        double number = ValueConverter.pR(val, 0.0);

                        // The first converted value seeds max, so the values -3 and -7 give -3
                        // rather than a starting 0.
                        if (max == null)
                        {
                            max = number;
                        }
                        else if (number > (double)max)
                        {
                            max = number;
                        }
                    }
                    catch (System.Exception )
                    {
                        throw FunctionErrors.CreateException("Function", "Function '{0}': The value {1} is not a numeric.", this.GetName(), val);
                    }
                }
            }

            return max;
        }
    }
}
