/*
 * Splits the attribute value on a delimiter and returns one token chosen by index. Indexes count
 * from 1 at the left or from -1 at the right. Jh does the work and fz returns its rsb:info
 * description.
 */
using System;

namespace valritec
{
    class LSplit : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            if (parameters.Length < 2)
                throw new Amy(Any.Ql(this), "You must set two parameters.");

            int index = Any.kw(parameters[1], 1);
            // Index 0 names no token, so it returns an empty string.
            if (index == 0 || Any.Rx(value)) return "";

            // A delimiter for which Any.Rx is true is replaced by a single space.
            string delimiter = Any.Rx(parameters[0]) ? " " : parameters[0];
            string[] tokens = Any.j(value, false, delimiter);
            int tokenCount = tokens.Length;

            // With tokens a, b and c: index 2 becomes tokens[1], "b"; -1 becomes 3 - 1 = 2, "c";
            // -3 becomes 0, "a". Indexes 4 and -4 fall outside the range and give an empty string.
            if (index >= 1 && index <= tokenCount)
            {
                index--;
            }
            else if (index < 0 && tokenCount + index >= 0)
            {
                index = tokenCount + index;
            }
            else return "";

            return tokens[index];
        }
    }
}
