/*
 * Compares the numeric attribute value with the first parameter. It returns the second parameter
 * (default "true") when the value is strictly less, and otherwise the third (default "false").
 * LessThan extends IsLess with no members, so both share this.
 */
using System;

namespace valritec
{
    class IsLess : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  /><input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' /><output desc='The string true/false or ifless/ifnotless as described.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            // The comparison value is required, so an empty parameter array makes Jh throw Amy.
            if (parameters.Length < 1)
                throw new Amy(Any.Ql(this), "You must set one parameter.");

            double invalue = Any.s(value, 0);
            double param1 = Any.s(parameters[0], 0);

            string ifLess = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            string ifNotLess = parameters != null && parameters.Length > 2 ? parameters[2] : "false";

            // The test is strict, so 5 against 5 gives ifnotless. Any comparison involving NaN is
            // false, so it also gives ifnotless.
            string returnValue = invalue < param1 ? ifLess : ifNotLess;
            return returnValue;
        }
    }
}
