/*
 * URL-decodes the input through HttpUtil.UrlDecode and describes itself as markup; parameters are
 * ignored.
 */
using System;

namespace Formatters {
    class UrlDecodeFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | urldecode()]' desc='Co" +
            "nverts the attribute value to a URL decoded string.'" +
            ">" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<output desc='The result of URL decoding.'/></mirorel:info>";
            return info;
        }

        override public String Apply(String inputString, String[] parameters) {
            // Decoding rules and null handling come from HttpUtil.UrlDecode, as the input is
            // passed on unchanged.
            string outputString = HttpUtil.UrlDecode(inputString);
            return outputString;
    }
    }

}
