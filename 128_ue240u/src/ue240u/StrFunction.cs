/*
 * Formats a number as text within a length that defaults to 10. The length covers the whole
 * output, including the sign and the point. The optional decimal count is capped at 16. If the
 * integer digits do not fit, the output is that many asterisks. When no decimals are asked for or
 * room runs short, only the integer part is shown. A length of 0 returns null, and a negative
 * length or decimal count raises an error.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class StrFunction : Clr
    {
        // STR(float_expression [,length [,decimal]])
        public StrFunction() : base("STR", 16, 1, 3)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            double num = 0.0;
            n(b);
            try
            {
                num = Clr.K.SZ(b[0], 0.0);
            }
            catch (Exception)
            {
                throw Nro.X("Function", Nro.e("You must provide a number to convert.", new object[0]), new object[0]);
            }

            int num2 = 10;
            if (b.Length > 1)
            {
                num2 = -1;
                num2 = Clr.K.SJ(b[1], 0);
                if (num2 < 0)
                {
                    throw Nro.X("Function", Nro.e("You must specify a positive number for the length.", new object[0]), new object[0]);
                }
            }

            if (num2 == 0)
            {
                return null;
            }

            int num3 = -1;
            if (b.Length > 2)
            {
                num3 = Clr.K.SJ(b[2], 0);
                if (num3 < 0)
                {
                    throw Nro.X("Function", Nro.e("You must provide a positive number for the decimal parameter.", new object[0]), new object[0]);
                }

                if (num3 > 16)
                {
                    num3 = 16;
                }
            }

            string text = "";
            if (num < 0.0)
            {
                text = "-";
                num = Math.Abs(num);
                // The minus sign uses up one position of the requested length.
                num2--;
            }

            // A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
            // the length leaves less room) carries into the integer part. Only the fraction is
            // rounded: Math.Round on the whole number misrounds values such as 123.45 at one place.
            int num7 = Math.Min(num3, num2 - ((long)Math.Floor(num)).ToString().Length - 1);
            if (num7 > 0 && Math.Round(num % 1.0, Math.Min(num7, 15)) >= 1.0)
            {
                num = Math.Floor(num) + 1.0;
            }
            long num4 = (long)Math.Floor(num);
            string text2 = "";
            // Too many integer digits give one asterisk per remaining position, so STR(12345, 3)
            // gives "***".
            if (num4.ToString().Length > num2)
            {
                while (num2-- > 0)
                {
                    text2 += "*";
                }

                return text2;
            }

            text2 = num4.ToString();
            num2 -= text2.Length;
            if (num3 <= 0)
            {
                return text + text2;
            }

            // At least two free positions are needed: one for the point and one for a digit.
            if (num2 <= 1)
            {
                return text + text2;
            }

            num2--;
            text2 += ".";
            double num5 = num % 1.0;
            int num6 = Math.Min(num2, num3);
            num5 = Math.Round(num5, num6);
            // Adding 1 before scaling keeps leading zeros in the fraction, and Substring(1, num6)
            // drops that 1. With one decimal, 0.5 scales to 15 and yields "5", so STR(-2.5, 6, 1)
            // gives "-2.5".
            return text + text2 + ((long)Math.Round((num5 + 1.0) * Math.Pow(10.0, (double)num6))).ToString().Substring(1, num6);
        }
    }
}
