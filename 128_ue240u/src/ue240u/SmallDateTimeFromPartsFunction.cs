/*
 * Builds a date-time value from year, month, day, hour and minute, with seconds passed as 0. Each
 * part is converted with Clr.K.SJ inside its own try block, so a failed conversion becomes a
 * "Function" error naming that part. The ranges are checked only after all five parts have
 * converted, in the same order.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class SmallDateTimeFromPartsFunction : Clr
    {
        // SMALLDATETIMEFROMPARTS(year, month, day, hour, minutes)
        public SmallDateTimeFromPartsFunction() : base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            int num;
            try
            {
                // No X test comes first, so every part goes straight to conversion.
                num = Clr.K.SJ(b[0], 0);
            }
            catch (Exception)
            {
                throw Nro.X("Function", Nro.e("Year is not a valid value.", new object[0]), new object[0]);
            }

            int num2;
            try
            {
                num2 = Clr.K.SJ(b[1], 0);
            }
            catch (Exception)
            {
                throw Nro.X("Function", Nro.e("Month is not a valid value.", new object[0]), new object[0]);
            }

            int num3;
            try
            {
                num3 = Clr.K.SJ(b[2], 0);
            }
            catch (Exception)
            {
                throw Nro.X("Function", Nro.e("Day is not a valid value.", new object[0]), new object[0]);
            }

            int num4;
            try
            {
                num4 = Clr.K.SJ(b[3], 0);
            }
            catch (Exception)
            {
                throw Nro.X("Function", Nro.e("Hour is not a valid value.", new object[0]), new object[0]);
            }

            int num5;
            try
            {
                num5 = Clr.K.SJ(b[4], 0);
            }
            catch (Exception)
            {
                throw Nro.X("Function", Nro.e("Minutes is not a valid value.", new object[0]), new object[0]);
            }

            // The year must be zero or more, the month 1–12, the day 1–31, the hour 0–23 and the
            // minute 0–59. The first bound broken decides the message.
            if (num < 0)
            {
                throw Nro.X("Function", Nro.e("Year is not a valid value.", new object[0]), new object[0]);
            }

            if (num2 < 1 || num2 > 12)
            {
                throw Nro.X("Function", Nro.e("Month is not a valid value.", new object[0]), new object[0]);
            }

            if (num3 < 1 || num3 > 31)
            {
                throw Nro.X("Function", Nro.e("Day is not a valid value.", new object[0]), new object[0]);
            }

            if (num4 < 0 || num4 > 23)
            {
                throw Nro.X("Function", Nro.e("Hour is not a valid value.", new object[0]), new object[0]);
            }

            if (num5 < 0 || num5 > 59)
            {
                throw Nro.X("Function", Nro.e("Minutes is not a valid value.", new object[0]), new object[0]);
            }

            // The parts go to the FH constructor in year, month, day, hour, minute order, followed
            // by 0.
            object value = new FH(num, num2, num3, num4, num5, 0);
            return value;
        }
    }
}
