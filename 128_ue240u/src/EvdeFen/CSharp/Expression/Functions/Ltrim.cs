/*
 * Returns the argument's text for LTRIM after StringUtil.TrimLeft. Unlike its neighbours, it has
 * no separate IsNull check.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Ltrim : RSqlFunction
    {
        public Ltrim() : base("LTRIM", 16,  1, 1) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            object lString = StringUtil.TrimLeft(ValueConverter.ToString(args[0], null));

            return lString;

        }


    }
}
