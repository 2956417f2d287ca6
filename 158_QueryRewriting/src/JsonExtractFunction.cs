/*
 * Implements JSON_EXTRACT. A JsonPathQuery is built from the first argument, through B for a
 * JsonOptions or through h for text. Its P method is then applied to the second argument, taken as
 * a string.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression JSON_EXTRACT implementation.</summary>
    internal class JsonExtractFunction : ScalarFunctionBase
    {
        public JsonExtractFunction()
            : base("JSON_EXTRACT", 16, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);
            JsonPathQuery parser;

            try
            {
                if (args[0] is JsonOptions)
                {
                    parser = JsonPathQuery.B((JsonOptions)args[0]);
                }
                else if (args[0] != null)
                {
                    parser = JsonPathQuery.h((string)args[0]);
                }
                else
                {
                    return null;
                }

                return parser.P((string)args[1]);
            }
            catch (Exception ex)
            {
                // Every failure, including a first argument or path that is not a string, ends in
                // null. The ErrorMessages.j text goes to VV only when both ctx.gJ() and its UO()
                // are present.
                if (ctx.gJ() != null && ctx.gJ().UO() != null)
                {
                    ctx.gJ().UO().VV(3, LogCategory.FuncErrorMessage, "{0}: {1}", "JSON_EXTRACT", ErrorMessages.j(ex));
                }

                return null;
            }
        }
    }
}
