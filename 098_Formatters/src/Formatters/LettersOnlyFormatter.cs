/*
 * Keeps only the ASCII letters of the input string, dropping everything else, and describes itself
 * with a markup block.
 */
using System;

namespace Formatters {
    class LettersOnlyFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()" +
            "]' desc='Returns only the letters in a string.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<output desc='A string of letters.'/></mirorel:info>";
            return info;
    }

        /// <summary>
        /// A character is appended only if it lies in a-z or A-Z, so digits, spaces and non-ASCII
        /// letters vanish: "Año 2024" becomes "Ao". A null input throws at ToCharArray.
        /// </summary>
        override public String Apply(String inputString, String[] parameters) {
            string outputString = "";
            char[] chars = inputString.ToCharArray();

            for(int count = 0; count < chars.Length; count++) {
                char c = chars[count];
                if((c >= 'a') && (c <= 'z') || (c >= 'A') && (c <= 'Z')) {
                    outputString = outputString + c;
                }
            }

            return outputString;
    }
    }

}
