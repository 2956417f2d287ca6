/*
 * Passes the attribute value to Any.RJ and returns the result, ignoring all parameters. fz returns
 * the rsb:info description, which calls the output JSON-escaped.
 */
using System;

namespace valritec
{
    class JsonEscape : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            string result = Any.RJ(value);
            return result;
        }
    }
}
