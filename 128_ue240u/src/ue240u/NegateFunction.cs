/*
 * Negates a number and keeps its numeric family. Each of short, int, long, double, float and
 * decimal has its own branch. The result is null when X holds, and any other type raises a
 * "Function" error.
 */
using ue240u;

namespace ue240u
{
    internal class NegateFunction : Clr
    {
        // NEGATE(number)
        public NegateFunction() : base("NEGATE", -99, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]))
            {
                value = null;
            }
            else if (b[0] is short)
            {
                short num = (short)b[0];
                // C# promotes short to int for unary minus, so a short input comes back boxed as
                // an int; -(-32768) gives 32768.
                value = -num;
            }
            else if (b[0] is int)
            {
                int num2 = (int)b[0];
                value = -num2;
            }
            else if (b[0] is long)
            {
                long num3 = (long)b[0];
                value = -num3;
            }
            else if (b[0] is double)
            {
                double num4 = (double)b[0];
                value = 0.0 - num4;
            }
            else if (b[0] is float)
            {
                float num5 = (float)b[0];
                value = 0.0f - num5;
            }
            else if (b[0] is decimal)
            {
                decimal num6 = (decimal)b[0];
                // Subtracting from a decimal zero keeps the result a decimal.
                decimal d = new decimal(0);
                value = d - num6;
            }
            else
            {
                throw Nro.X("Function", Nro.e("Invalid dataTypes for Function NEGATE.", new object[0]), new object[0]);
            }

            return value;
        }
    }
}
