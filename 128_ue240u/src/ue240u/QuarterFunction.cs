/*
 * Gives the calendar quarter of a date argument as an int from 1 to 4, or null when X holds. The
 * value from v() on the converted FH is grouped in steps of three.
 */
using ue240u;

namespace ue240u
{
    internal class QuarterFunction : Clr
    {
        // QUARTER(datetime2)
        public QuarterFunction() : base("QUARTER", 11, 1, 1)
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
                FH fh = Clr.K.Yp(b[0], new FH());
                int num = fh.v();
                // Values 1–3 give 1, 4–6 give 2, 7–9 give 3 and 10–12 give 4, so 8 yields 3.
                if (num > 0)
                {
                    if (num <= 3)
                    {
                        value = 1;
                    }
                    else if (num <= 6)
                    {
                        value = 2;
                    }
                    else if (num <= 9)
                    {
                        value = 3;
                    }
                    else if (num <= 12)
                    {
                        value = 4;
                    }
                    else
                    {
                        // Values above 12 raise the same "Month is not a valid value." error as
                        // values of 0 or below.
                        throw Nro.X("Function", Nro.e("Month is not a valid value.", new object[0]), new object[0]);
                    }
                }
                else
                {
                    throw Nro.X("Function", Nro.e("Month is not a valid value.", new object[0]), new object[0]);
                }
            }

            return value;
        }
    }
}
