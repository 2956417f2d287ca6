/*
 * Returns the base-10 logarithm for LOG10. A null argument gives null, and a value that cannot be
 * converted is read as 1.0, which gives 0.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;
using System;

namespace Evdefen.CSharp.Expression.Functions
{
    class Log10 : RSqlFunction
    {
        public Log10() : base("LOG10", 8, 1, 1) { }
        public override object Evaluate(QueryContext context, object[] args) {
            CheckNulls(args);
            if (IsNull(args[0])) { return null; }

            double lVal = ValueConverter.ToDouble(args[0], 1.0);
            return SimplifyResult(Math.Log10(lVal));
        }
    }
}
