/*
 * Returns the first characters of a text for LEFT. A null text or count gives null, and a negative
 * count raises a function error.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;
using System;
using System.Linq;

namespace Evdefen.CSharp.Expression.Functions
{
    class Left : RSqlFunction
    {
        public Left() : base("LEFT", 16, 2, 2) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);

            if (IsNull(args[0]) || IsNull(args[1])) {
                return null;
            }

            string lString = ValueConverter.ToString(args[0], null);
            int lCount = -1;
            lCount = ValueConverter.ToInt(args[1], 0);
            if (lCount < 0)
            {
                throw ActionManager.CreateException("Function", ActionManager.Format("The count value requires a positive number."));
            }
            // The count is capped at the text length. Example: "abcdef" with 2 gives "ab", and
            // "abc" with 5 gives "abc".
            return JavaStrings.Substring(lString, 0, Math.Min(lString.Length, lCount));
        }
    }
}
