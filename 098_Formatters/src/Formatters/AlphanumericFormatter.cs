/*
 * Keeps only the ASCII letters and digits of the input string, discarding every other character,
 * and supplies a markup description of itself through Describe.
 */
using System;

namespace Formatters {
    class AlphanumericFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()" +
            "]' desc='Returns only the alphanumeric characters in a str" +
            "ing.'>" +
            "<ns prefix=String         name=http://www.melmetro.com/formatters/" +
            "string />" +
            "<output desc='An alphanumeric string.'/></mirorel:info>";
            return info;
    }

        /// <summary>
        /// Each character is appended only if it lies in a-z, A-Z or 0-9, so accented letters and
        /// other Unicode digits are dropped: "Café 42!" becomes "Caf42". A null input throws at
        /// ToCharArray.
        /// </summary>
        override public String Apply(String inputString, String[] parameters) {
            string outputString = "";
            char[] chars = inputString.ToCharArray();

            for(int count = 0; count < chars.Length; count++) {
                char c = chars[count];
                if((c >= 'a') && (c <= 'z') || (c >= 'A') && (c <= 'Z') || (c >= '0') && (c <= '9')) {
                    outputString = outputString + c;
                }
            }

            return outputString;
    }
    }

}
