/*
 * Wraps the input in HTML i tags and supplies a markup description; no parameters are read.
 */
using System;

namespace Formatters {
    class ItalicFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "()]' desc='Rende" +
            "rs the text represented by the attribute value in italics.'>" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<output desc='The text rendered in italic typeface.' /></mirorel:info>";
            return info;
        }

    override public String Apply(String inputString, String[] parameters) {
        // A null input gives "<i></i>", because concatenation treats null as an empty string.
        string outputString = "<i>" + inputString + "</i>";
        return outputString;
    }
    }

}
