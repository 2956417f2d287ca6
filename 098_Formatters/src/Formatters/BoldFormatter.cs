/*
 * Wraps the input in HTML b tags and supplies a markup description; no parameters are read.
 */
using System;

namespace Formatters {
    class BoldFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Renders t" +
            "he text represented by the attribute value in bold typeface" +
            ".'>" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<output desc='The text rendered in bold typeface.' /></mirorel:info>";
            return info;
        }

    override public String Apply(String inputString, String[] parameters) {
        // Parameters are ignored, and a null input yields "<b></b>" because string concatenation
        // treats null as empty.
        string outputString = "<b>" + inputString + "</b>";
        return outputString;
    }
    }

}
