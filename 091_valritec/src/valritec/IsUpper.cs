using System;

namespace valritec
{
    /// <summary>
    /// Every character must be uppercase, not only the letters.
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

            // When Any.Rx(value) holds, the result is always ifNotUpper.
            if (Any.Rx(value))
            {
                return ifNotUpper;
            }

            for (int index = 0; index < value.Length; index++)
            {
                char character = value[index];
                // Digits, spaces and punctuation fail Char.IsUpper, so "AB1" returns ifNotUpper.
                if (!Char.IsUpper(character)) return ifNotUpper;
            }
            return ifUpper;
        }
    }
}
