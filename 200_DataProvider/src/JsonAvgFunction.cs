/*
 * Implements JSON_AVG. Every argument is converted to a string, and the strings are handed to
 * JsonSumFunction.ExpandPaths. The non-null entries of the returned list are summed with
 * StringUtil.tr and divided by their count.
 */
using System;

namespace DataProvider
{
    internal class JsonAvgFunction : ScalarFunction
    {


        public JsonAvgFunction()
            : base("JSON_AVG", 8, 1, 2)
        {

        }

        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);

            string[] paths = new string[args.Length];

            for (int i = 0; i < args.Length; i++)
            {
                object o1 = args[i];
                paths[i] = Functions.VN(o1, null);
            }

            TypeMappingList s = JsonSumFunction.ExpandPaths(paths);
            int totalCnt = 0;
            double sum = 0;

            foreach (object o in s)
            {
                if (o != null)
                {
                    totalCnt++;
                    String tmpS = (String)o;
                    try
                    {
                        sum += StringUtil.tr(tmpS, 0);
                    }
                    catch (Exception)
                    {
                        // Any exception from StringUtil.tr is reported as a non-numeric value that
                        // names the entry.
                        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value {0} is not a numeric.", tmpS));
                    }
                }
            }

            // Null entries count toward neither the sum nor the count; for example, "2", null, "4"
            // gives 3.0. With no non-null entries the result is null, so there is no division by
            // zero.
            return (totalCnt == 0) ? (object)null : sum / totalCnt;
        }
    }
}
