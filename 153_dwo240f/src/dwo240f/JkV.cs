/*
 * Passes the attribute value through LA.jB and returns the result, ignoring any arguments. Info
 * names this tolower.
 */
using System;
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JkV : JEP, RSBFormatter {
        public override string Format(string attrvalue, string[] args) {
            string result = LA.jB(attrvalue);

            return result;
        }

        public string Info() {
            string result = "<rsb:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'>" +
                "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                "<output desc='A lowercase version of the attribute value.'/>" + "</rsb:info>";

            return result;
        }
    }
}
