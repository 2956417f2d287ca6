using System;

namespace valritec
{
    /// <summary>
    /// Every letter must be lowercase and at least one letter must appear; other characters
    /// are skipped.
    /// </summary>
    class IsLower : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' /><input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' /><output desc='The string true/false or iflower/ifnotlower as described.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {

            string ifLower = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifNotLower = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // When Any.Rx(value) holds, the result is always ifNotLower.
            if (Any.Rx(value))
            {
                return ifNotLower;
            }

            bool hasLetter = false;
            for (int index = 0; index< value.Length; index++)
            {
                char character = value[index];
                // Only letters are tested, so "ab1" and "a b" both return ifLower; at least one
                // letter is required.
                if (!Char.IsLetter(character)) continue;
                hasLetter = true;
                if (!Char.IsLower(character)) return ifNotLower;
            }
            return hasLetter ? ifLower : ifNotLower;
        }
    }
}
