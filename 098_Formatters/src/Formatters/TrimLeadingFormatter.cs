/*
 * Removes leading white space from the input by delegating to HttpUtil.TrimLeading, and describes
 * itself as markup; no parameters are read.
 */
using System;

namespace Formatters {
    class TrimLeadingFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' des" +
            "c='Trims leading white space from an attribu" +
            "te.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<output desc='The trimmed string.'/></mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            string outputString;
            // Null and empty inputs get whatever handling HttpUtil.TrimLeading gives them, since
            // the value is passed straight through.
            outputString = HttpUtil.TrimLeading(inputString);
            return outputString;
    }
    }

}
