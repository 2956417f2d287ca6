/*
 * Subtracts the first parameter from the numeric attribute value. Jh computes the difference and
 * fz returns its rsb:info description; MathSub has no members and shares this behavior.
 */
using System;

namespace valritec
{
    class Subtract : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            // With null or empty parameters the subtrahend stays 1.0, so 10 yields 9, while a
            // parameter of 3 yields 7.
            double invalue = 1.0;
            if (parameters != null && parameters.Length > 0)
            {
                invalue = Any.s(parameters[0], 1.0);
            }
            return Any.Rb(Any.s(value, 0.0) - invalue);
        }
    }

    class MathSub : Subtract
    {
    }
}
