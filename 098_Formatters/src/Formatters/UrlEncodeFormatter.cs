/*
 * URL-encodes the input through HttpUtil.UrlEncode and describes itself as markup; parameters are
 * ignored.
 */
using System;

namespace Formatters {
    class UrlEncodeFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | urlencode()" +
            "]' desc='Converts the attribute value to a URL" +
            " encoded string.'>" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<output desc='The result of URL encoding.'/></mirorel:info>";
            return info;
    }

        override public String Apply(String inputString, String[] parameters) {
            string outputString;

            // Encoding rules and null handling come from HttpUtil.UrlEncode, as the input is
            // passed on unchanged.
            outputString = HttpUtil.UrlEncode(inputString);
            return outputString;

        }
    }

}
