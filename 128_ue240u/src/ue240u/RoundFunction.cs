/*
 * Rounds or truncates a number to a given count of decimal places and returns a double, or null
 * when X holds. First the value is rounded to as many decimals as its own text form shows. Then it
 * is rounded half away from zero, or, when a non-zero third argument is given, truncated toward
 * zero. Negative place counts work on the digits left of the point.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class RoundFunction : Clr
    {
        // ROUND(number [, decimal_places_to_round_to [, operation]])
        public RoundFunction() : base("ROUND", 8, 1, 3)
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
            else
            {
                string text = Clr.K.SM(b[0], null);
                int num = text.IndexOf('.');
                int num2 = 0;
                if (num > -1)
                {
                    // The decimals are counted from the text after the first '.', so "2.675" gives
                    // 3.
                    num2 = Iex.X(text, num + 1).Length;
                }

                double num3 = Clr.K.SZ(b[0], 0.0);
                int num4 = 0;
                if (b.Length > 1)
                {
                    num4 = Clr.K.SJ(b[1], 0);
                }

                bool flag = false;
                if (b.Length > 2)
                {
                    int num5 = Clr.K.SJ(b[2], 0);
                    if (num5 != 0)
                    {
                        flag = true;
                    }
                }

                // Text containing E or e skips this first rounding step.
                num3 = text.IndexOfAny(new char[] { 'E', 'e' }) > -1 ? num3 : RoundToPlaces(num2, num3);
                if (flag)
                {
                    num3 = TruncateToPlaces(num4, num3);
                }
                else
                {
                    num3 = RoundToPlaces(num4, num3);
                }

                value = num3;
            }

            return value;
        }

        private double RoundToPlaces(int a, double b)
        {
            if (a == 0)
            {
                return RoundHalfAwayFromZero(b);
            }

            if (a > 0)
            {
                double num = Math.Pow(10.0, (double)a);
                return RoundHalfAwayFromZero(b * num) / num;
            }

            double num2 = Math.Pow(10.0, (double)a);
            double num3 = b * num2;
            // A negative place count whose scaled value falls in [0.5, 1) raises an error;
            // ROUND(60, -2) scales to 0.6 and throws. Other values scale, round and scale back, so
            // ROUND(45, -1) gives 50.
            if (num3 < 1.0 && num3 >= 0.5)
            {
                throw Nro.X("Function", Nro.e("Precision parameter is not valid.", new object[0]), new object[0]);
            }

            return RoundHalfAwayFromZero(num3) / num2;
        }

        private double RoundHalfAwayFromZero(double a)
        {
            // Rounding the magnitude and then restoring the sign sends halves away from zero: -2.5
            // gives -3 and 2.5 gives 3.
            int num = a < 0.0 ? -1 : 1;
            a = Math.Abs(a);
            double num2 = (double)num * Math.Floor(a + 0.5);
            return num2;
        }

        private double TruncateToPlaces(int a, double b)
        {
            // Truncation works on the magnitude and puts the sign back, so it moves toward zero:
            // -3.14159 at 2 places gives -3.14, and 47 at -1 gives 40.
            int num = b < 0.0 ? -1 : 1;
            b = Math.Abs(b);
            double num2;
            if (a == 0)
            {
                num2 = (double)num * Math.Floor(b);
            }
            else if (a > 0)
            {
                double num3 = Math.Pow(10.0, (double)a);
                num2 = (double)num * Math.Floor(b * num3) / num3;
            }
            else
            {
                double num4 = Math.Pow(10.0, (double)Math.Abs(a));
                num2 = (double)num * Math.Floor(b / num4) * num4;
            }

            return num2;
        }
    }
}
