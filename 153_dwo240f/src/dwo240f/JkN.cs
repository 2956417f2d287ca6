/*
 * Passes the attribute value through LA.hT and returns the result, ignoring any arguments. Info
 * names this tsvescape, which gives a single-line string.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class JkN : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = LA.hT(attrvalue);

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | tsvescape()]' desc='Converts the attribute value to a TSV-escaped, single-line string.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='A TSV-escaped version of the attribute value.'/>" + "</rsb:info>";
            return result;
        }
    }
}
