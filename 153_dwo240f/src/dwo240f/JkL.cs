/*
 * Returns the attribute value with leading and trailing white space removed by String.Trim. Any
 * arguments are ignored.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JkL : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = attrvalue.Trim();

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Trims leading and trailing white space from an attribute.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='The trimmed string.'/>" + "</rsb:info>";

            return result;
        }
    }
}
