/*
 * Passes the attribute value through LA.sv and returns the result, ignoring any arguments. Info
 * describes this formatter as trimming leading white space.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class Jku : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = LA.sv(attrvalue);

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Trims leading white space from an attribute.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='The trimmed string.'/>" + "</rsb:info>";

            return result;
        }
    }
}
