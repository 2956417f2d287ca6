/*
 * Returns part of the input starting at a zero-based index from the first parameter, optionally
 * limited to a length from the second, and leaves the input whole when the index is out of range.
 * Its Describe text names it substring directly rather than through GetFormatterName.
 */
using System;

namespace Formatters {
    class SubstringFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | substring(integer_index" +
            "[, integer_length])]' desc='Returns a substring of the att" +
            "ribute value; starts at the index specified by the" +
            " parameter.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<input name='index' desc='The zero-based index at wh" +
            "ich the substring starts.' required='true' />" +
            "<input name='length' desc='The optional length of ch" +
            "aracters from the start index. A substring to the end" +
            " of the string is returned if length is not" +
            " specified.'/>" +
            "<output desc='The substring.'/></mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            int start;
            int length;
            string outputString;

            if(parameters.Length < 1)
                throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set one parameter.");

            start = HttpUtil.ParseInt(parameters[0], 0);
            // Without a second parameter length is -1, which selects the to-the-end branch.
            length = (parameters.Length > 1) ? HttpUtil.ParseInt(parameters[1], -1) : -1;

            // A negative start, or one at or past the end of the input, returns the input
            // unchanged instead of throwing.
            if((start >= 0) && (inputString.Length > start)) {
                if(length < 0) {
                    inputString = inputString.Substring(start);
                } else {
                    // length becomes an end position clamped to the string length: "abcdef" with
                    // start 2 and length 10 gives end 6 and "cdef", while length 3 gives end 5 and
                    // "cde".
                    length = Math.Min(inputString.Length, start + length);
                    inputString = inputString.Substring(start, length - start);
                }
            }

            outputString = inputString;
            return outputString;
    }
    }

}
