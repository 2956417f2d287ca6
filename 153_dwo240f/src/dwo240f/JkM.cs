/*
 * Passes the attribute value through LA.se and returns the result, ignoring any arguments. Info
 * describes this formatter as trimming trailing white space.
 */
using System;
using MelmeTro;

namespace dwo240f {
    internal class JkM : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = LA.se(attrvalue);

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Trims trailing white space from an attribute.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='The trimmed string.'/>" + "</rsb:info>";

            return result;
        }
    }
}
