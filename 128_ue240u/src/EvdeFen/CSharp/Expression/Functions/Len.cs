/*
 * Returns the character count of the argument's text for LEN: null input gives null, and empty
 * text gives 0.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Len : RSqlFunction
    {
        public Len() : base("LEN", 11,  1, 1
            )
        { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);

            if (IsNull(args[0])) { return null; }
            string lString = ValueConverter.ToString(args[0], null);
            if (StringUtil.IsNullOrEmpty(lString))
            {
                return 0;
            }
            return lString.Length;
        }
    }
}
