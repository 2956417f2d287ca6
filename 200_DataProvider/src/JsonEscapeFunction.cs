/*
 * Implements JSON_ESCAPE. Input for which IsTrueValue holds gives null, and a string is passed to
 * StringUtil.Uk with false and its result returned. Any other type throws the not-a-valid-value
 * Function exception.
 */
using System;

namespace DataProvider
{
    internal class JsonEscapeFunction : ScalarFunction
    {
        public JsonEscapeFunction()
            : base("JSON_ESCAPE", 16, 1, 1)
        {
        }

        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);

            if (IsTrueValue(args[0])) return null;

            if (args[0] is String)
            {
                return StringUtil.Uk((string)args[0], false);
            }

            throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The parameter is not a valid value."));
        }

    }
}
