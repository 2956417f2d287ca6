/*
 * Removes trailing white space from the input by delegating to HttpUtil.TrimTrailing, and
 * describes itself as markup; no parameters are read.
 */
using System;

namespace Formatters {
    class TrimTrailingFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()" +
            "]' desc='Trims trailing white space from an attribute.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<output desc='The trimmed string.'/></mirorel:info>";
            return info;
    }

        override public String Apply(String inputString, String[] parameters) {
            string outputString;
            // Null and empty inputs get whatever handling HttpUtil.TrimTrailing gives them, since
            // the value is passed straight through.
            outputString = HttpUtil.TrimTrailing(inputString);
            return outputString;
        }
    }

}
