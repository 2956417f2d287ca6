using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;
using System;

namespace Evdefen.CSharp.Expression.Functions
{
    class Lower : RSqlFunction
    {
        public Lower() : base("LOWER", 16, 1, 1) { }

        /// <summary>
        /// lower.
        /// </summary>
        /// <param name="args">Value to execute function on.</param>
        /// <returns>Returns a new string with all characters converted to lower case.</returns>
        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);

            if (IsNull(args[0])) { return null; }

            string result = ValueConverter.ToString(args[0], "");
            // ToLower uses the current culture, so the result can differ between locales.
            return result.ToLower();
        }
    }
}
