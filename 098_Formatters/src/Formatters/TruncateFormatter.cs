/*
 * Cuts the input down to at most the number of characters given by the first, required parameter,
 * and describes itself as markup.
 */
using System;

namespace Formatters {
    class TruncateFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | truncate(integer_count" +
            ")]' desc='Truncates the attribute value to the number" +
            " of characters specified by the parameter.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<input name='count' desc='The number of characters " +
            "in the resulting string.' required='true' />" +
            "<output desc='The truncated string.'/></mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            int length;
            string outputString;

            // A missing count parameter raises a ConfigException named after the formatter.
            if(parameters.Length < 1)
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set one parameter.");

            length = HttpUtil.ParseInt(parameters[0], 1);
            // A negative count, or an input no longer than the count, leaves the input unchanged:
            // "abcdef" with 3 gives "abc", while 10 or -2 give "abcdef".
            if((length >= 0) && (inputString.Length > length))
                inputString = inputString.Substring(0, length);

            outputString = inputString;
            return outputString;
    }
    }

}
