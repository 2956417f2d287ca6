/*
 * Returns a logarithm for LOG, with base e by default or the second argument as the base. A null
 * value gives null.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;
using System;

namespace Evdefen.CSharp.Expression.Functions
{
    class Log : RSqlFunction
    {
        public Log() : base("LOG", 8, 1, 2) { }

        public override object Evaluate(QueryContext context, object[] args) {
            CheckNulls(args);
            if (IsNull(args[0])) { return null; }

            double lVal = ValueConverter.ToDouble(args[0], 1.0);
            double lBase = Math.E;
            if (args.Length > 1)
            {
                lBase = ValueConverter.ToDouble(args[1], Math.E);
            }
            // The base is changed by dividing natural logs, so LOG(8, 2) gives 3. A base of 1
            // divides by zero and gives an infinite or NaN double.
            return SimplifyResult(Math.Log(lVal) / Math.Log(lBase));
        }
    }
}
