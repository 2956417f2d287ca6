/*
 * Implements JSON_EXTRACT. The first argument, either a JsonResponseReader or text, becomes a
 * JsonPathEvaluator, which evaluates the second argument as a path; a null first argument gives
 * null.
 */
using System;

namespace DataProvider
{
    internal class JsonExtractFunction : ScalarFunction
    {

        public JsonExtractFunction()
            : base("JSON_EXTRACT", 16, 2, 2)
        {
        }

        public override object Evaluate(FormulaContext context, object[] args)
        {
            JsonPathEvaluator v;

            ValidateArguments(args);

            // Every exception in this block, including an InvalidCastException when an argument is
            // not a string, turns into null instead of an error. It is logged only when a data
            // source and its event log exist.
            try
            {
                if (args[0] is JsonResponseReader)
                {
                    v = JsonPathEvaluator.Wrap((JsonResponseReader)args[0]);
                }
                else if (args[0] != null)
                {
                    v = JsonPathEvaluator.CreateFromString((String)args[0]);
                }
                else
                {
                    return null;
                }

                return v.Evaluate((String)args[1]);
            }
            catch (Exception e)
            {
                if (context.GetDataSource() != null && context.GetDataSource().GetEventLog() != null)
                {
                    Logger log = context.GetDataSource().GetEventLog();
                    log.a(3, LogEntry.FuncErrorLog, "{0}: {1}", "JSON_EXTRACT", ExceptionFormatter.T(e));
                }
                return null;
            }
        }
    }
}
