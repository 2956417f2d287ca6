/*
 * Computes a remainder for MOD and picks the arithmetic type from the operands. The first of
 * decimal, double, float, ulong, long and uint that either operand has decides the type, and both
 * operands are converted to it; otherwise both are read as int. Null operands give null.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Mod : RSqlFunction
    {
        public Mod() : base("MOD", -99, 2, 2) { }

        public override object Evaluate(QueryContext context, object[] sParm) {
            CheckNulls(sParm);
            object ll = sParm[0]; object rr = sParm[1];

            if (IsNull(ll) || IsNull(rr)) { return null; }


            // As with the C# % operator, the result keeps the dividend's sign, so -7 and 3 give
            // -1. Example: a long 7 and an int 3 take the long branch and give 1L.
            if (ll is decimal || rr is decimal) {
                decimal d = ValueConverter.ToDecimal(ll, new decimal(0));
                decimal dRR = ValueConverter.ToDecimal(rr, new decimal(0));
                return d % dRR;
            }
            if (ll is double || rr is double) {
                double d = ValueConverter.ToDouble(ll, 0.0);
                double dRR = ValueConverter.ToDouble(rr, 0.0);
                return d % dRR;
            }
            if (ll is float || rr is float) {
                float f = ValueConverter.ToFloat(ll, 0f);
                float fRR = ValueConverter.ToFloat(rr, 0f);
                return f % fRR;
            }
            if (ll is ulong || rr is ulong) {
                ulong ul = (ulong)ValueConverter.ChangeType(ll, 20, 0, 0ul);
                ulong ulRR = (ulong)ValueConverter.ChangeType(rr, 20, 0, 0ul);
                return ul % ulRR;
            }
            if (ll is long || rr is long) {
                long l = ValueConverter.ToLong(ll, 0L);
                long lRR = ValueConverter.ToLong(rr, 0L);
                return l % lRR;
            }
            if (ll is uint || rr is uint) {
                uint u = (uint)ValueConverter.ChangeType(ll, 19, 0, 0u);
                uint uRR = (uint)ValueConverter.ChangeType(rr, 19, 0, 0u);
                return u % uRR;
            }
            // A zero divisor throws DivideByZeroException in the int, uint, long, ulong and
            // decimal branches, while the double and float branches return NaN.
            int i1 = ValueConverter.ToInt(ll, 0);
            int i2 = ValueConverter.ToInt(rr, 0);
            return i1 % i2;
        }
    }
}
