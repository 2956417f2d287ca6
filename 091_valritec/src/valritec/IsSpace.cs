/*
 * Tests whether the attribute value consists only of white-space characters. It returns the first
 * parameter (default "true") if so and the second (default "false") otherwise. Jh does the work
 * and fz returns its rsb:info description.
 */
using System;

namespace valritec
{
    class IsSpace : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {

            string ifSpace = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifNotSpace = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // When Any.Rx(value) is true, the scan never runs and ifnotspace is returned.
            if (Any.Rx(value))
            {
                return ifNotSpace;
            }

            for (int index = 0; index < value.Length; index++)
            {
                char character = value[index];
                // Char.IsWhiteSpace accepts tabs and line breaks, so " \t\n" gives ifspace. " a "
                // stops at 'a' and gives ifnotspace.
                if (!Char.IsWhiteSpace(character)) return ifNotSpace;
            }
            return ifSpace;
        }
    }
}
