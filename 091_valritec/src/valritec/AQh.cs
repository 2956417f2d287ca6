/*
 * Rounds a numeric attribute value to a given number of decimal places, 2 by default. Jh does the
 * work and fz returns its rsb:info description. MathRound has no members, so it behaves exactly as
 * Round.
 */
using System;

namespace valritec
{
    class Round : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            int length = 2;
            if (parameters != null && parameters.Length > 0)
            {
                length = Any.kw(parameters[0], 2);
            }

            double invalue = Any.s(value, 0.0);
            // The value is scaled up, rounded to a whole number, then scaled back down. At 2
            // places, 0.125 becomes 12.5, which Math.Round sends to the even 12, giving 0.12.
            invalue *= Math.Pow(10.0, length);
            invalue = Math.Round(invalue);
            invalue /= Math.Pow(10.0, length);
            return Any.Rb(invalue);
        }
    }

    class MathRound : Round
    {
    }
}
