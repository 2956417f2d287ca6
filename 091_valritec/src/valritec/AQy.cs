/*
 * Raises the numeric attribute value to the power in the first parameter, or to 2 when parameters
 * are null or empty. MathPow has no members and behaves as Pow.
 */
using System;

namespace valritec
{
    class Pow : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            double power = 2.0;
            if (parameters != null && parameters.Length > 0)
            {
                power = Any.s(parameters[0], 2.0);
            }

            // Math.Pow rules apply: 3 to the power 2 is 9 and 4 to the power 0.5 is 2. A negative
            // base with a fractional power gives NaN.
            return Any.Rb(Math.Pow(Any.s(value, 0.0), power));
        }
    }

    class MathPow : Pow
    {
    }
}
