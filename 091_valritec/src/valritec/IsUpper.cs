/*
 * Tests whether the attribute value's letters are all uppercase. It returns the first parameter
 * (default "true") if so and the second (default "false") otherwise. Jh does the work and fz
 * returns its rsb:info description.
 */
using System;

namespace valritec
{
    /// <summary>
    /// Every letter must be uppercase and at least one letter must appear; other characters
    /// are skipped.
    /// </summary>
    class IsUpper : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {

            string ifUpper = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifNotUpper = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // When Any.Rx(value) is true, the scan is skipped and ifnotupper is returned.
            if (Any.Rx(value))
            {
                return ifNotUpper;
            }

            bool hasLetter = false;
            for (int index = 0; index < value.Length; index++)
            {
                char character = value[index];
                // Only letters are tested, so "AB1" returns ifUpper; at least one letter is required.
                if (!Char.IsLetter(character)) continue;
                hasLetter = true;
                // Char.IsUpper is false for letters without case, such as the ideograph 中, so such
                // a letter gives ifnotupper. Accented capitals such as À pass.
                if (!Char.IsUpper(character)) return ifNotUpper;
            }
            // "123" contains no letter, so hasLetter stays false and ifnotupper is returned.
            return hasLetter ? ifUpper : ifNotUpper;
        }
    }
}
