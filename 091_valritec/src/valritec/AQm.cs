/*
 * Returns the remainder of the numeric attribute value divided by the first parameter, which is
 * required. MathMod has no members and behaves as Modulus.
 */
using System;

namespace valritec
{
    class Modulus : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            if (parameters.Length < 1)
                throw new Amy(Any.Ql(this), "You must set one parameter.");

            // The double remainder keeps the dividend's sign: 7 % 3 is 1, -7 % 3 is -1 and 7.5 % 2
            // is 1.5. A divisor of 0 gives NaN.
            return Any.Rb(Any.s(value, 0) % Any.s(parameters[0], 1));
        }
    }

    class MathMod : Modulus
    {
    }
}
